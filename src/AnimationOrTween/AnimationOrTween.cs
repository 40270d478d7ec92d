namespace AnimationOrTween
{
	/// <summary>
	/// Tween which activated the OnFinished notification.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	/// <summary>
	/// Whether the tween will be enabled or the current state preserved when the on/off callback is triggered.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Explicit values, so that serialized settings keep their meaning.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
	}

	/// <summary>
	/// Whether the target game object will be disabled when an 'off' event finished if it's tween group is 0.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The sign matches the tween direction: -1 means reverse and 1 means forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Whether the tween should play forward, reverse, or toggle based on its current state.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The values match DisableCondition's signs.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
