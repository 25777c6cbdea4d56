/*
 * Callback signatures for plain calls, drag deltas, press state, taps and keyed list touches.
 */
using UnityEngine;

public delegate void DG_FUNC();
public delegate void DG_ON_DRAG(Vector2 delta);
public delegate void DG_ON_PRESS(bool isPress);
public delegate void DG_ON_TOUCH();
public delegate void DG_ON_TOUCH_LIST(string key);
