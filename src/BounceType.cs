// Shape of the popup bounce curve (HUDGUI.Bounce, Popup.Bounce).
public enum BounceType
{
	bounceIn,
	bounceOut,
}
