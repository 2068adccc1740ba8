// Stand-in for the Google Drive plugin's web response: only its request timeout, which GoogleDriveDriver reads.
public class UnityWebResponse
{
	// Seconds a request may take.
	public const float TIMEOUT = 30f;
}
