/*
 * Poses a transform by blending between stored position, rotation and scale states. The integer
 * part of stateValue picks the pair of states, and the fraction sets the mix. While enabled, every
 * change to stateValue reapplies the pose. TweenAnimator drives stateValue with a DOTween float.
 * The static helpers find scene animators by nameObj to set, tween or return them.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class VStateAnimator : MonoBehaviour
{
    [Serializable]
    public struct State
    {
        public Vector3 pos;
        public Vector3 rot;
        public Vector3 scale;

        public State(Vector3 pos, Vector3 rot, Vector3 scale)
        {
            this.pos = pos;
            this.rot = rot;
            this.scale = scale;
        }
    }

    public string nameObj;
    public List<State> stateList;
    public FloatReactiveProperty stateValue;
    public bool isScene = true;

    private Tween mainTween;

    private void OnEnable()
    {
        stateValue.TakeUntilDisable(this).Subscribe(x =>
            {
                Change();
            });
    }

    private void OnDisable()
    {
        // Applies the current value once more when the component is disabled.
        Change();
    }

    public void Change()
    {
        // 1.25 gives ind 1, procA 0.75, procB 0.25. The last index puts the last state in full
        // (with 3 states 2.0 gives state 2); values below 0 or past the last index are ignored.
        int ind = Mathf.FloorToInt(stateValue.Value);
        if (ind > 0 && ind == stateList.Count - 1 && stateValue.Value == ind)
            ind--;
        if (stateList.Count <= ind+1 || stateValue.Value < 0)
        {
            return;
        }
        var procA = 1 - stateValue.Value + ind;
        var procB = stateValue.Value - ind;
        transform.localPosition = stateList[ind].pos * procA + stateList[ind + 1].pos * procB;
        // Rotation is blended as Euler angles before conversion, so 0 and 350 degrees at 0.5 give
        // 175, not the short way round.
        transform.localRotation = Quaternion.Euler(stateList[ind].rot * procA + stateList[ind + 1].rot * procB);
        transform.localScale = stateList[ind].scale * procA + stateList[ind + 1].scale * procB;
    }

    public void TweenAnimator(float time, float start, float end, Ease easy)
    {
        // Killing the previous tween keeps two tweens from writing stateValue at once.
        if(mainTween!=null)
            mainTween.Kill();
        mainTween = DOVirtual.Float(start, end, time, x =>
            {
                stateValue.Value = x;
            }).SetEase(easy);
    }

    public static void SetStateValue(string nameAnim, float valueAnim)
    {
        // FindObjectsOfTypeAll also returns inactive objects and assets, so isScene and
        // activeInHierarchy narrow the set.
        var allObj = Resources.FindObjectsOfTypeAll<VStateAnimator>().Where(x => x.isScene == true).ToList();
        var animObjs = allObj.FindAll(x => x.nameObj == nameAnim && x.gameObject.activeInHierarchy);
        foreach (var anim in animObjs)
        {
            anim.stateValue.Value = valueAnim;
        }
    }

    public static void PlayAnima(string nameAnim, float time, float start, float end, Ease easy = Ease.Linear)
    {
        var allObj = Resources.FindObjectsOfTypeAll<VStateAnimator>().Where(x=>x.isScene==true).ToList();
        var animObjs = allObj.FindAll(x => x.nameObj == nameAnim && x.gameObject.activeInHierarchy);
        foreach (var anim in animObjs)
        {
            anim.TweenAnimator(time, start, end, easy);
        }
    }

    public static VStateAnimator FindAnimator(string nameAnim)
    {
        var allObj = Resources.FindObjectsOfTypeAll<VStateAnimator>().Where(x => x.isScene == true).ToList();
        // Unlike the other helpers, this lookup also accepts inactive objects.
        return allObj.FirstOrDefault(x => x.nameObj == nameAnim);
    }
}
