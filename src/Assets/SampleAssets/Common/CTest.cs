/// <summary>
/// Holds one public integer field; its only constructor is private.
/// </summary>
public class CTest
{
	public int	value;
	private CTest()
	{
	}
}
