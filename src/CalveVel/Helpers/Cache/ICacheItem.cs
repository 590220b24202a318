/*
 * A disposable cache entry that holds a Unity object with its URL and size; TimeStamp is the only
 * writable member.
 */
using System;
using UnityEngine;

namespace CalveVel.Helpers.Cache
{
    public interface ICacheItem : IDisposable
    {
        long TimeStamp { get; set; }
        string URL { get; }
        UnityEngine.Object Target { get; }
        float Size { get; }
    }
}
