/*
 * Runs one fade across a group of Faders and raises a single OnComplete after every fader has
 * reported back. Fade subscribes to each fader, resets the counter and starts them. Each
 * completion unsubscribes and increments the counter. Data carries a caller value through to the
 * OnComplete handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class FadersQueue<T>
{
    private int count;

    public event Action<FadersQueue<T>> OnComplete;

    public Fader.FadeType Type { get; private set; }
    public List<Fader> Faders { get; private set; }
    public T Data { get; private set; }

    private void FadersQueue_OnFadeComplete(Fader sender)
    {
        sender.OnComplete -= FadersQueue_OnFadeComplete;
        count++;
        // OnComplete fires only on an exact match, so with an empty fader list it is never raised.
        if (count == Faders.Count)
        {
            OnComplete?.Invoke(this);
        }
    }

    public void Fade(Fader.FadeType type, float duration)
    {
        Type = type;
        count = 0;
        for (int i = 0; i < Faders.Count; i++)
        {
            Faders[i].OnComplete += FadersQueue_OnFadeComplete;
            Faders[i].Fade(type, duration);
        }
    }

    public FadersQueue(Blocks blocks, T data)
    {
        Faders = blocks.Select(b => b.Components.Fader).ToList();
        Data = data;
    }

    public FadersQueue(List<Fader> faders, T data)
    {
        Faders = faders;
        Data = data;
    }
}
