/*
 * Holds two native handles and a URL, set once by the constructor and read-only to other classes
 * through private setters.
 */
using System;
using UnityEngine;

public class StreamEngineContext
{
    public StreamEngineContext(nint apiContext, nint deviceContext, string url)
    {
        Api = apiContext;
        Device = deviceContext;
        Url = url;
    }

    public nint Device { get; private set; }
    public nint Api { get; private set; }

    public string Url { get; private set; }
};
