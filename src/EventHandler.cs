/*
 * Delegate types for callbacks that carry nothing, a Friend, text, raw bytes or a Unity texture.
 */
using System;

public delegate void EventHandler();
public delegate void EventHandlerFriend(Friend friend);
public delegate void EventHandlerWWWString(String text);
public delegate void EventHandlerWWWBytes(byte[] bytes);
public delegate void EventHandlerWWWTexture(UnityEngine.Texture2D texture);
