/*
 * Turns particle collisions into ink stains. Each collision event reported against the hit object
 * spawns an ink image under GameMode.Inst.pathInk at the intersection point. The image scales in
 * from zero, gets a random sprite, tint and opacity, and is passed to GameMode.Inst.InkTimerKill
 * with a random delay of 0 to 5 s. Every stain also plays a splash sound.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InkSplash : MonoBehaviour
{
    ParticleSystem part;
    public GameObject inkImagePrefab;
    public List<ParticleCollisionEvent> collisionEvents;
    public List<Color> colorList;
    public float inkSize = 1;
    void Start()
    {
        part = GetComponent<ParticleSystem>();
        collisionEvents = new List<ParticleCollisionEvent>();
    }
    void OnParticleCollision(GameObject other)
    {
        // GetCollisionEvents fills the list created in Start and returns how many of its entries
        // belong to this object.
        int numCollisionEvents = part.GetCollisionEvents(other, collisionEvents);

        int i = 0;
        while (i < numCollisionEvents)
        {
            if (other)
            {
                Vector3 pos = collisionEvents[i].intersection;
                GameObject inkImage = VLab.spawnObj(inkImagePrefab, GameMode.Inst.pathInk, position: pos, rotation: Vector3.one);
                inkImage.transform.localScale = Vector3.zero;
                inkImage.transform.DOScale(inkSize, 0.2f);
                Image img = inkImage.GetComponent<Image>();
                img.sprite = GameMode.Inst.inkSprites[Random.Range(0, GameMode.Inst.inkSprites.Count)];
                // Tint is a random blend of the first two colours; with fewer than two, the
                // prefab's colour is kept.
                if (colorList.Count > 1)
                {
                    img.color = Color.Lerp(colorList[0], colorList[1], UnityEngine.Random.value);
                }
                img.DOFade(Random.Range(0.5f, 1f), 0.5f);
                GameMode.Inst.InkTimerKill(img, Random.Range(0f, 5f));
                var sound=VSound.Play("splash" + Random.Range(1, 5));
                sound.source.pitch = Random.Range(0.8f, 1.2f);
            }
            i++;
        }
    }
}
