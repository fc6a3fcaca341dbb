// Stand-in for the HUD-text package (floating damage numbers): each popup's text goes to the log.
using UnityEngine;

public enum bl_Guidance
{
    Up,
    Down,
    Left,
    Right,
    Random,
}

public class HUDTextInfo
{
    public Transform CacheTransform;
    public string Text;
    public Color Color;
    public int Size;
    public float Speed;
    public float VerticalAceleration;
    public float VerticalFactorScale;
    public bl_Guidance Side;
    public float VerticalPositionOffset;
    public float AnimationSpeed;
    public float ExtraDelayTime;
    public float FadeSpeed;
    public float ExtraFloatSpeed;

    public HUDTextInfo(Transform transform, string text)
    {
        CacheTransform = transform;
        Text = text;
    }
}

public static class bl_UHTUtils
{
    public static bl_HUDText GetHUDText { get; } = new bl_HUDText();
}

public class bl_HUDText
{
    /// <summary>
    /// Only logs the name and text and draws nothing; the package itself animates a floating label.
    /// </summary>
    public void NewText(HUDTextInfo info) => Debug.Log("[HUD] " + info.CacheTransform.name + " " + info.Text);
}
