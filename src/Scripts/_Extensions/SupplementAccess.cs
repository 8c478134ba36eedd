/*
 * Lists user-supplied image or text files from two folders and loads the chosen one. Domain 1 is a
 * folder beside the application, and domain 2 is a folder under the user's Pictures or Documents.
 * Awake scans both folders, keeps only files with matching extensions, and restores the chosen
 * domain and file name from PlayerPrefs. Callers read display names and state through the Ref
 * methods, choose with SelectMember, then load with GetString or GetTexture, depending on
 * isTexture. MakeDomain1 and MakeDomain2 create a missing folder.
 */
using UnityEngine;
using System.IO;

public struct SupplementMember {
	public string fullPath;
	public string fileName;
	public string displayName;
	public string extension;
	/// <summary>
	/// The display name is Unicode-normalized, so composed and decomposed spellings of a name show
	/// the same way.
	/// </summary>
	public void Setup(string theFullPath) {
		this.fullPath = theFullPath;
		this.fileName = Path.GetFileName(theFullPath);
		this.displayName = Path.GetFileNameWithoutExtension(theFullPath).Normalize();
		this.extension = Path.GetExtension(theFullPath);
	}
}

public class SupplementAccess : MonoBehaviour {

	public bool isTexture = true;
	public string itsDirectoryName1;
	public string itsDirectoryName2;
	public string itsPrefsKey;
	private string itsDomain1Path;
	private string itsDomain2Path;
	private SupplementMember[] itsDomain1Member;
	private SupplementMember[] itsDomain2Member;
	private int itsDomain1Select = -1;
	private int itsDomain2Select = -1;
	private string[] itsDomain1Display;
	private string[] itsDomain2Display;
	private int itsDomain1Count;
	private int itsDomain2Count;
	private bool isDomain1Exist;
	private bool isDomain2Exist;
	private bool isDomain1Ready;
	private bool isDomain2Ready;

	private string itsPrefsKey0;
	private string itsPrefsKey1;
	private string itsPrefsKey2;
	private int itsCurrentDomain;
	private string itsDomain1File;
	private string itsDomain2File;

	private void Awake() {
		// PlayerPref関連の初期化
		this.itsPrefsKey0 = this.itsPrefsKey + "_Domain";
		this.itsPrefsKey1 = this.itsPrefsKey + "_File1";
		this.itsPrefsKey2 = this.itsPrefsKey + "_File2";
		this.itsCurrentDomain = PlayerPrefs.GetInt(this.itsPrefsKey0, 1);
		this.itsDomain1File = PlayerPrefs.GetString(this.itsPrefsKey1, "");
		this.itsDomain2File = PlayerPrefs.GetString(this.itsPrefsKey2, "");

		// Setup Domain1
		this.itsDomain1Path = Path.GetDirectoryName(Application.dataPath);
		// In a macOS player the data path lies inside the app bundle, so one more level up places
		// the folder beside the bundle.
		if (Application.platform == RuntimePlatform.OSXPlayer) {
			this.itsDomain1Path = Path.GetDirectoryName(this.itsDomain1Path);
		}
		this.itsDomain1Path = Path.Combine(this.itsDomain1Path, this.itsDirectoryName1);

		if (Directory.Exists(this.itsDomain1Path)) {
			string[] tmpFiles;
			// A listing failure is handled like an empty folder: the domain is Ready but not
			// Exist.
			try {
				tmpFiles = Directory.GetFiles(this.itsDomain1Path);
			}
			catch (System.Exception) {
				tmpFiles = null;
			}
			if (tmpFiles != null) {
				int tmpSize = tmpFiles.Length;
				// The array is sized for every file, but only accepted files advance
				// itsDomain1Count. A rejected file's slot is overwritten by the next file, so
				// accepted entries stay packed at the front. For a.png, b.txt and c.jpg, c.jpg
				// ends in slot 1 and the count is 2.
				this.itsDomain1Member = new SupplementMember[tmpSize];
				for (int tmpIndex = 0; tmpIndex < tmpSize; tmpIndex++) {
					this.itsDomain1Member[this.itsDomain1Count].Setup(tmpFiles[tmpIndex]);
					if (this.TestExtension(this.itsDomain1Member[this.itsDomain1Count].extension)) {
						// ファイル指定状態にある
						if (this.itsDomain1Member[this.itsDomain1Count].fileName == this.itsDomain1File) {
							this.itsDomain1Select = this.itsDomain1Count;
						}
						this.itsDomain1Count++;
					}
				}
				if (0 < this.itsDomain1Count) {
					// A first file is chosen and saved only when no name was stored. A stored name
					// that no longer exists leaves the selection at -1.
					if (this.itsDomain1Select < 0 && this.itsDomain1File == "") {
						this.itsDomain1Select = 0;
						this.itsDomain1File = this.itsDomain1Member[0].fileName;
						PlayerPrefs.SetString(this.itsPrefsKey1, this.itsDomain1File);
					}
					// Display names share indices with the packed members, so a dropdown index can
					// go straight to SelectMember.
					this.itsDomain1Display = new string[this.itsDomain1Count];
					for (int tmpIndex = 0; tmpIndex < this.itsDomain1Count; tmpIndex++) {
						this.itsDomain1Display[tmpIndex] = this.itsDomain1Member[tmpIndex].displayName;
					}
					this.isDomain1Exist = true;
				}
			}
			// Ready means only that the folder existed when Awake ran, whether or not it held any
			// usable files.
			this.isDomain1Ready = true;
		}

		// Setup Domain2
		if (this.isTexture) {
			this.itsDomain2Path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
		}
		else {
			this.itsDomain2Path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
		}
		this.itsDomain2Path = Path.Combine(this.itsDomain2Path, this.itsDirectoryName2);

		if (Directory.Exists(this.itsDomain2Path)) {
			string[] tmpFiles;
			try {
				tmpFiles = Directory.GetFiles(this.itsDomain2Path);
			}
			catch (System.Exception) {
				tmpFiles = null;
			}
			if (tmpFiles != null) {
				int tmpSize = tmpFiles.Length;
				this.itsDomain2Member = new SupplementMember[tmpSize];
				// Same packing, restore and default-selection rules as domain 1, saved under the
				// File2 key.
				for (int tmpIndex = 0; tmpIndex < tmpSize; tmpIndex++) {
					this.itsDomain2Member[this.itsDomain2Count].Setup(tmpFiles[tmpIndex]);
					if (this.TestExtension(this.itsDomain2Member[this.itsDomain2Count].extension)) {
						// ファイル指定状態にある
						if (this.itsDomain2Member[this.itsDomain2Count].fileName == this.itsDomain2File) {
							this.itsDomain2Select = this.itsDomain2Count;
						}
						this.itsDomain2Count++;
					}
				}
				if (0 < this.itsDomain2Count) {
					if (this.itsDomain2Select < 0 && this.itsDomain2File == "") {
						this.itsDomain2Select = 0;
						this.itsDomain2File = this.itsDomain2Member[0].fileName;
						PlayerPrefs.SetString(this.itsPrefsKey2, this.itsDomain2File);
					}
					this.itsDomain2Display = new string[this.itsDomain2Count];
					for (int tmpIndex = 0; tmpIndex < this.itsDomain2Count; tmpIndex++) {
						this.itsDomain2Display[tmpIndex] = this.itsDomain2Member[tmpIndex].displayName;
					}
					this.isDomain2Exist = true;
				}
			}
			this.isDomain2Ready = true;
		}
	}

	private bool TestExtension(string theExtension) {
		// The comparison ignores case, so ".PNG" and ".Jpeg" are accepted.
		theExtension = theExtension.ToLowerInvariant();
		if (this.isTexture) {
			return theExtension == ".png" || theExtension == ".jpg" || theExtension == ".jpeg";
		}
		else {
			return theExtension == ".txt";
		}
	}

	/// <summary>
	/// The display arrays stay null when a domain has no accepted files.
	/// </summary>
	public string[] RefDomain1Display() {
		return this.itsDomain1Display;
	}

	public string[] RefDomain2Display() {
		return this.itsDomain2Display;
	}

	public int RefCurrentDomain() {
		return this.itsCurrentDomain;
	}

	public int RefDomain1Select() {
		return this.itsDomain1Select;
	}

	public int RefDomain2Select() {
		return this.itsDomain2Select;
	}

	public bool RefDomain1Exist() {
		return this.isDomain1Exist;
	}

	public bool RefDomain2Exist() {
		return this.isDomain2Exist;
	}

	public bool RefDomain1Ready() {
		return this.isDomain1Ready;
	}

	public bool RefDomain2Ready() {
		return this.isDomain2Ready;
	}

	public string RefDomain1Path() {
		return this.itsDomain1Path;
	}

	public string RefDomain2Path() {
		return this.itsDomain2Path;
	}

	/// <summary>
	/// This works only when the folder was missing in Awake, and returns an empty string on
	/// success. The Ready flag and the file list are not refreshed here.
	/// </summary>
	public string MakeDomain1() {
		if (!this.isDomain1Ready) {
			return this.MakeDomain(this.itsDomain1Path);
		}
		return "wrong operation";
	}

	public string MakeDomain2() {
		if (!this.isDomain2Ready) {
			return this.MakeDomain(this.itsDomain2Path);
		}
		return "wrong operation";
	}

	/// <summary>
	/// PathTooLongException is caught before IOException because it derives from it; each failure
	/// becomes a short message.
	/// </summary>
	private string MakeDomain(string thePath) {
		string tmpReturn = "";
		try {
			Directory.CreateDirectory(thePath);
		}
		catch (PathTooLongException) {
			// パス名が長過ぎる
			tmpReturn = "too long path";
		}
		catch (IOException) {
			// ディスク障害発生
			tmpReturn = "disk access error";
		}
		catch (System.UnauthorizedAccessException) {
			// アクセス権が無い
			tmpReturn = "access right violation";
		}
		catch (System.Exception) {
			tmpReturn = "wrong operation";
		}
		return tmpReturn;
	}

	/// <summary>
	/// The domain becomes current and is saved even when the index fails. An out-of-range index
	/// clears the stored file name and sets the selection to 0. A domain other than 1 or 2 changes
	/// nothing and returns false.
	/// </summary>
	public bool SelectMember(int theDomain, int theIndex) {
		bool tmpReturn = false;
		switch (theDomain) {
			case 1:
				if (this.isDomain1Exist) {
					if (theIndex < this.itsDomain1Count) {
						this.itsDomain1File = this.itsDomain1Member[theIndex].fileName;
						this.itsDomain1Select = theIndex;
						tmpReturn = true;
					}
					else {
						this.itsDomain1File = "";
						this.itsDomain1Select = 0;
					}
				}
				else {
					this.itsDomain1File = "";
					this.itsDomain1Select = 0;
				}
				this.itsCurrentDomain = 1;
				PlayerPrefs.SetInt(this.itsPrefsKey0, this.itsCurrentDomain);
				PlayerPrefs.SetString(this.itsPrefsKey1, this.itsDomain1File);
				break;
			case 2:
				if (this.isDomain2Exist) {
					if (theIndex < this.itsDomain2Count) {
						this.itsDomain2File = this.itsDomain2Member[theIndex].fileName;
						this.itsDomain2Select = theIndex;
						tmpReturn = true;
					}
					else {
						this.itsDomain2File = "";
						this.itsDomain2Select = 0;
					}
				}
				else {
					this.itsDomain2File = "";
					this.itsDomain2Select = 0;
				}
				this.itsCurrentDomain = 2;
				PlayerPrefs.SetInt(this.itsPrefsKey0, this.itsCurrentDomain);
				PlayerPrefs.SetString(this.itsPrefsKey2, this.itsDomain2File);
				break;
		}
		return tmpReturn;
	}

	/// <summary>
	/// Returns the current text file's contents, or an empty string in texture mode or on any
	/// failure. A selection of -1 fails at the array index and ends as empty text. Any domain other
	/// than 1 reads domain 2.
	/// </summary>
	public string GetString() {
		string tmpString = "";
		if (!this.isTexture) {
			string tmpFullPath = null;
			bool tmpIndicates = true;
			if (this.itsCurrentDomain == 1) {
				if (this.isDomain1Exist) {
					try {
						tmpFullPath = this.itsDomain1Member[this.itsDomain1Select].fullPath;
					}
					catch (System.Exception) {
						tmpIndicates = false;
					}
				}
				else {
					tmpIndicates = false;
				}
			}
			else {
				if (this.isDomain2Exist) {
					try {
						tmpFullPath = this.itsDomain2Member[this.itsDomain2Select].fullPath;
					}
					catch (System.Exception) {
						tmpIndicates = false;
					}
				}
				else {
					tmpIndicates = false;
				}
			}
			if (tmpIndicates) {
				try {
					tmpString = System.IO.File.ReadAllText(tmpFullPath);
				}
				catch (System.Exception) {
					tmpIndicates = false;
				}
			}
		}
		return tmpString;
	}

	/// <summary>
	/// The 4×4 texture is only a placeholder, since LoadImage replaces its size and pixels with the
	/// decoded image. If decoding fails, the texture is destroyed and null is returned. A texture
	/// that is returned is not kept by this component.
	/// </summary>
	public Texture2D GetTexture() {
		Texture2D tmpTexture = null;
		if (this.isTexture) {
			string tmpFullPath = null;
			byte[] tmpRawData = null;
			bool tmpIndicates = true;
			if (this.itsCurrentDomain == 1) {
				if (this.isDomain1Exist) {
					try {
						tmpFullPath = this.itsDomain1Member[this.itsDomain1Select].fullPath;
					}
					catch (System.Exception) {
						tmpIndicates = false;
					}
				}
				else {
					tmpIndicates = false;
				}
			}
			else {
				if (this.isDomain2Exist) {
					try {
						tmpFullPath = this.itsDomain2Member[this.itsDomain2Select].fullPath;
					}
					catch (System.Exception) {
						tmpIndicates = false;
					}
				}
				else {
					tmpIndicates = false;
				}
			}
			if (tmpIndicates) {
				try {
					tmpRawData = System.IO.File.ReadAllBytes(tmpFullPath);
				}
				catch (System.Exception) {
					tmpIndicates = false;
				}
			}
			if (tmpIndicates) {
				tmpTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
				if (!tmpTexture.LoadImage(tmpRawData)) {
					Destroy(tmpTexture);
					tmpTexture = null;
				}
			}
		}
		return tmpTexture;
	}
}
