// Stand-in for the NGUI widget kit: widgets that hold what they show, buttons that the host clicks,
// and tweens that move a value from "from" to "to" over their duration. Nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
    /// <summary>Set by the scene, as a designer wires it in NGUI.</summary>
    public Action onClick;

    /// <summary>Runs onClick only while the button is enabled and its object active.</summary>
    public void Click()
    {
        if (enabled && gameObject.activeInHierarchy && onClick != null) onClick();
    }
}

/// <summary>Plays while enabled; at either end it disables itself and runs onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;
    public Action onFinished;
    float m_factor;
    int m_direction = 1;

    void Update()
    {
        m_factor = Mathf.Clamp01(m_factor + m_direction * (duration > 0 ? Time.deltaTime / duration : 1));
        Sample(m_factor);
        if (m_direction > 0 ? m_factor >= 1 : m_factor <= 0)
        {
            enabled = false;
            if (onFinished != null) onFinished();
        }
    }

    public void PlayForward()
    {
        m_direction = 1;
        enabled = true;
    }

    public void PlayReverse()
    {
        m_direction = -1;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        m_factor = m_direction > 0 ? 0 : 1;
        Sample(m_factor);
    }

    protected abstract void Sample(float factor);
}

/// <summary>The alpha of the widget on its object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        Color c = widget.color;
        c.a = Mathf.Lerp(from, to, factor);
        widget.color = c;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void Sample(float factor) => transform.localScale = Vector3.Lerp(from, to, factor);
}

/// <summary>The colour of the widget on its object.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    protected override void Sample(float factor) => GetComponent<UIWidget>().color = new Color(
        Mathf.Lerp(from.r, to.r, factor), Mathf.Lerp(from.g, to.g, factor), Mathf.Lerp(from.b, to.b, factor), Mathf.Lerp(from.a, to.a, factor));
}
