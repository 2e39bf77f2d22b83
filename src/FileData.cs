/*
 * Keeps the pending offer-wall coin balance as integer text in the static coinstring and persists
 * it as UTF-8 in one file under Unity's persistent data path. loadFile replaces coinstring with
 * the file contents, and saveFile overwrites the file with it.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class FileData
{
		public static string coinstring = "0";
		
		public const string FILE_SAVEDATA = "appsave.v1";
		
		public static string SaveFilesPath {
				get {
						return Application.persistentDataPath;
				}
		}
		
		public static string SaveDataPath (string file)
		{
				// The leading slash is needed because pathCombine only concatenates. With a
				// persistent path of /data, the result is /data/appsave.v1.
				return pathCombine (SaveFilesPath, string.Format ("/{0}", file));
		}
		
		public static string pathCombine (string mainPath, string path)
		{
				return mainPath + path;	
		}
		
		public static bool loadFile ()
		{
				string fullpath = SaveDataPath (FILE_SAVEDATA);
				
				if (!File.Exists (fullpath)) {
						return false;	
				}

				byte[] retFile = File.ReadAllBytes (fullpath);
				if (null == retFile) {
						return false;	
				}

				coinstring = Encoding.UTF8.GetString (retFile, 0, retFile.Length);
				return true;
		}



		public static bool saveFile ()
		{
				string fullpath = SaveDataPath (FILE_SAVEDATA);
				try {
						// The old file is deleted first because File.OpenWrite does not truncate.
						// Writing "5" over "120" would otherwise leave "520" on disk.
						if (File.Exists (fullpath)) {
								File.Delete (fullpath);
						}
						byte[] byData = System.Text.Encoding.UTF8.GetBytes (coinstring);

						using (FileStream fs = File.OpenWrite (fullpath)) {
								fs.Write (byData, 0, byData.Length);
								fs.Flush ();
								fs.Close ();
						}
				} catch (IOException e) {
						Debug.LogError (e.ToString ());
				}
				return true;
		}
}
