/*
 * Shows a frame rate, averaged over each updateInterval seconds, in the Text on the FPSCounter
 * object. Start must run before Update so that counter and timeleft are set.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class FPS : MonoBehaviour
{
    public float updateInterval = 0.5f;
    private float accum;
    private int frames;
    private float timeleft;
    public Text counter;

    public virtual void Start()
    {
        this.counter = ((Text) GameObject.Find("FPSCounter").GetComponent(typeof(Text)));
        this.timeleft = this.updateInterval;
    }

    public virtual void Update()
    {
        this.timeleft -= Time.deltaTime;
        // Adds each frame's own rate, for example 1 / 0.02 = 50, so the shown figure is the mean
        // per-frame rate rather than frames divided by elapsed time.
        this.accum += Time.timeScale / Time.deltaTime;
        this.frames++;
        if (this.timeleft <= 0f)
        {
            this.counter.text = "FPS: " + (this.accum / this.frames).ToString("f2");
            this.timeleft = this.updateInterval;
            this.accum = 0f;
            this.frames = 0;
        }
    }

    public virtual void Main()
    {
    }
}
