namespace SshAlgorithms
{
	/// <summary>
	/// Base of the classes that map SSH algorithms to their wire names.
	/// </summary>
	internal class AlgorithmNameBase
	{
	}
}
