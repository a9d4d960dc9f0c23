using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Security.Cryptography;

public partial class Dropbox
{
	/// <summary>
	/// Rebuilds filescurrent, the rows of foldercurrent: one folder (type 0) per subfolder that holds
	/// files, then the files (type 1) of the folder itself, each group sorted by path.
	/// </summary>
	public void GetFilesCurrent ()
	{
		localFileType[] folderlist = new localFileType[0];
		localFileType[] filelist = new localFileType[0];

		// foldercurrent is "" for the game folder root or "/a/b" below it; paths are matched
		// case-insensitively, as in CompareFiles.
		string prefix = (foldercurrent + "/").ToLower ();

		foreach (localFileType fl in fileslocal) {
			string pathrel = fl.pathlocal.Substring (Application.streamingAssetsPath.Length);
			if (pathrel.ToLower ().IndexOf (prefix) != 0)
				continue;
			string rest = pathrel.Substring (prefix.Length);
			int slash = rest.IndexOf ("/");

			if (slash < 0) { // file
				localFileType t = fl;
				t.updating = 0;
				foreach (localFileType fu in filesupdating) {
					if (fu.pathlocal.ToLower () == fl.pathlocal.ToLower ()) {
						t.updating = fu.updating;
						break;
					}
				}
				filelist = filelist.Concat (new localFileType[]{ t }).ToArray ();
				continue;
			}

			// folder: the first path part under the current folder
			string name = rest.Substring (0, slash);
			int k = -1;
			for (int i = 0; i < folderlist.Length; i++) {
				if (folderlist [i].name.ToLower () == name.ToLower ()) {
					k = i;
					break;
				}
			}
			if (k < 0) {
				var t = new localFileType ();
				t.type = 0;
				t.state = 0;
				t.name = name;
				t.pathlocal = Application.streamingAssetsPath + foldercurrent + "/" + name;
				t.pathcloud = DropboxGameFolder + foldercurrent + "/" + name;
				folderlist = folderlist.Concat (new localFileType[]{ t }).ToArray ();
				k = folderlist.Length - 1;
			}

			// A folder offers download if any file in it needs one (1 or 2) and upload if any needs
			// one (1 or 3); needing both is state 1, as for a file.
			int s = folderlist [k].state;
			bool down = s == 1 || s == 2 || fl.state == 1 || fl.state == 2;
			bool up = s == 1 || s == 3 || fl.state == 1 || fl.state == 3;
			folderlist [k].state = (down && up) ? 1 : (down ? 2 : (up ? 3 : 0));
		}

		// A folder's updating holds the bits of every transfer running on it or inside it.
		for (int i = 0; i < folderlist.Length; i++) {
			string folderpath = folderlist [i].pathlocal.ToLower ();
			foreach (localFileType fu in filesupdating) {
				string path = fu.pathlocal.ToLower ();
				if (path == folderpath || path.IndexOf (folderpath + "/") == 0)
					folderlist [i].updating |= fu.updating;
			}
		}

		filescurrent = Sort (folderlist).Concat (Sort (filelist)).ToArray ();
	}

	/// <summary>
	/// Downloads every file inside the folder, at any depth, that is changed (1) or only in the
	/// cloud (2).
	/// </summary>
	public void Downloads (localFileType folder)
	{
		string folderpath = folder.pathlocal.ToLower () + "/";
		foreach (localFileType fo in fileslocal) {
			if (fo.pathlocal.ToLower ().IndexOf (folderpath) != 0)
				continue;
			if (fo.state == 1 || fo.state == 2) {
				StartCoroutine (Download (fo, (bool result) => {
					if (result)
						UpdateFileState (fo, 0);
					else
						Debug.LogWarning ("Error while downloading");
				}));
			}
		}
	}

	/// <summary>
	/// Uploads every file inside the folder, at any depth, that is changed (1) or only local (3).
	/// The "↺" variant (replace) also deletes the files only in the cloud (2), so the cloud folder
	/// ends up as the local one.
	/// </summary>
	public void Uploads (localFileType folder, bool replace)
	{
		string folderpath = folder.pathlocal.ToLower () + "/";
		foreach (localFileType fo in fileslocal) {
			if (fo.pathlocal.ToLower ().IndexOf (folderpath) != 0)
				continue;
			if (fo.state == 1 || fo.state == 3) {
				StartCoroutine (Upload (fo, (bool result) => {
					if (result)
						UpdateFileState (fo, 0);
					else
						Debug.LogWarning ("Error while uploading");
				}));
			} else if (fo.state == 2 && replace) {
				StartCoroutine (Delete (fo, (bool result) => {
					if (result)
						UpdateFileState (fo, -1);
					else
						Debug.LogWarning ("Error while deleting");
				}));
			}
		}
	}

	/// <summary>
	/// Deletes every file inside the folder, at any depth, locally and in the cloud; the folder
	/// leaves the view with its last file.
	/// </summary>
	public void Deletes (localFileType folder)
	{
		string folderpath = folder.pathlocal.ToLower () + "/";
		foreach (localFileType fo in fileslocal) {
			if (fo.pathlocal.ToLower ().IndexOf (folderpath) != 0)
				continue;
			StartCoroutine (Delete (fo, (bool result) => {
				if (result)
					UpdateFileState (fo, -1);
				else
					Debug.LogWarning ("Error while deleting");
			}));
		}
	}
}

/// <summary>
/// The cloud service's content hash: the data is cut into 4 MiB blocks, each block is hashed with
/// SHA-256, and the block hashes, one after another, are hashed with SHA-256 again.
/// </summary>
public class DropboxContentHasher : HashAlgorithm
{
	public const int BLOCK_SIZE = 4 * 1024 * 1024;

	SHA256 overallHasher = SHA256.Create ();
	SHA256 blockHasher = SHA256.Create ();
	int blockPos = 0;

	public DropboxContentHasher ()
	{
		HashSizeValue = 256;
	}

	public override void Initialize ()
	{
		overallHasher.Initialize ();
		blockHasher.Initialize ();
		blockPos = 0;
	}

	protected override void HashCore (byte[] input, int offset, int length)
	{
		while (length > 0) {
			int n = Math.Min (length, BLOCK_SIZE - blockPos);
			blockHasher.TransformBlock (input, offset, n, input, offset);
			blockPos += n;
			offset += n;
			length -= n;
			if (blockPos == BLOCK_SIZE)
				FinishBlock ();
		}
	}

	protected override byte[] HashFinal ()
	{
		if (blockPos > 0)
			FinishBlock ();
		overallHasher.TransformFinalBlock (new Byte[0], 0, 0);
		return overallHasher.Hash;
	}

	void FinishBlock ()
	{
		blockHasher.TransformFinalBlock (new Byte[0], 0, 0);
		byte[] blockHash = blockHasher.Hash;
		overallHasher.TransformBlock (blockHash, 0, blockHash.Length, blockHash, 0);
		blockHasher.Initialize ();
		blockPos = 0;
	}

	public static string ToHex (byte[] data)
	{
		var sb = new System.Text.StringBuilder ();
		foreach (byte b in data)
			sb.Append (b.ToString ("x2"));
		return sb.ToString ();
	}
}
