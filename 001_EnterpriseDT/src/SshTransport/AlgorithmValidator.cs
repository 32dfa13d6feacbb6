using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

/// <summary>
/// Public key algorithm names as they come from peers and key files.
/// </summary>
internal class AlgorithmValidator
{
	/// <summary>
	/// The algorithm of a name; an unknown name throws SSHException.
	/// </summary>
	internal static PublicKeyAlgorithm ParsePublicKeyAlgorithm(string name)
	{
		return AlgorithmNames.ParsePublicKeyAlgorithm(name);
	}

	internal static string GetAlgorithmName(PublicKeyAlgorithm algorithm)
	{
		return AlgorithmNames.GetName(algorithm);
	}
}
