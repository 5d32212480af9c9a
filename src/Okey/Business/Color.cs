namespace Okey.Business
{
	/// <summary>
	/// The four tile colours.
	/// </summary>
	public enum Color
	{
		BLACK, RED, BLUE, ORANGE
	}
}
