using UnityEngine;

/// <summary>
/// Общие помощники: создание объектов, угол между точками, очистка детей.
/// </summary>
public static class VLab
{
    /// <summary>
    /// Instantiates the prefab under parent; a given position is the world position and a given
    /// rotation is Euler angles.
    /// </summary>
    public static GameObject spawnObj(this GameObject prefab, Transform parent = null, Vector3? position = null, Vector3? rotation = null)
    {
        var obj = Object.Instantiate(prefab, parent);
        if (position.HasValue)
            obj.transform.position = position.Value;
        if (rotation.HasValue)
            obj.transform.rotation = Quaternion.Euler(rotation.Value);
        return obj;
    }

    /// <summary>
    /// Angle in degrees of the direction from one point to the other, plus offset.
    /// </summary>
    public static float AngleForTwoPoint(Vector3 from, Vector3 to, float offset)
    {
        return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg + offset;
    }

    public static void destroyAllChild(this Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
            Object.Destroy(parent.GetChild(i).gameObject);
    }
}
