namespace DalsaLor
{
	/// <summary>
	/// Kind of observed value.
	/// </summary>
	public enum observationType
	{
		stage = 0,
		depth = 1
	}
}
