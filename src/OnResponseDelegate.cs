/*
 * Callback that receives a response as an untyped object.
 */
using UnityEngine;

public delegate void OnResponseDelegate(System.Object data);
