/*
 * Plain result object holding an avatar URL and its file name.
 */
namespace CyneNorServer
{
	public class AvatarUploadResponse
	{
		public string AvatarUrl;
 		public string AvatarFilename;
	}
}
