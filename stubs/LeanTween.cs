// Stand-in for the LeanTween tweening library, which can't be had here: a move lands at once.
using UnityEngine;

public enum LeanTweenType { easeInQuad }

public class LTDescr
{
    public LTDescr setEase(LeanTweenType ease) { return this; }
}

public static class LeanTween
{
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        gameObject.transform.localPosition = to;
        return new LTDescr();
    }
}
