/*
 * Resolves one data file under the user's documents folder, in a fixed app folder and then
 * itsFolderName, creating the folder when needed. It offers whole-file text and byte reads and
 * writes that swallow every error. An empty folder path marks the component unusable. On macOS, a
 * file found at the older location directly under the documents path is copied to the new one.
 */
using UnityEngine;
using System.IO;

public class UserDataManager : MonoBehaviour {

	[SerializeField]
	private string itsFolderName;
	[SerializeField]
	private string itsFileName;
	private string itsFolderPath;
	private string itsFilePath;
	private bool itsFileAvailFlag;

	private void Awake() {
		string tmpBasePath;
		string tmpDocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
		// On macOS the special folder may not be the Documents folder itself, so a Documents
		// subfolder is used when one exists.
		bool tmpCheckDocuments = Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor;
		if (tmpCheckDocuments) {
			string tmpCheckPath = Path.Combine(tmpDocumentsPath, "Documents");
			if (Directory.Exists(tmpCheckPath)) {
				tmpBasePath = tmpCheckPath;
			}
			else {
				tmpBasePath = tmpDocumentsPath;
			}
		}
		else {
			tmpBasePath = tmpDocumentsPath;
		}
		this.itsFolderPath = Path.Combine(Path.Combine(tmpBasePath, "fenrilix"), this.itsFolderName);
		if (!Directory.Exists(this.itsFolderPath)) {
			try {
				Directory.CreateDirectory(this.itsFolderPath);
			}
			catch (System.Exception) {
				// ここで捕獲したら、利用不可能の意とする
				this.itsFolderPath = "";
			}
		}
		// Reading and writing are enabled only when the folder is usable and a file name is set.
		if (this.itsFolderPath != "" && this.itsFileName != "") {
			this.itsFilePath = Path.Combine(this.itsFolderPath, this.itsFileName);
			this.itsFileAvailFlag = true;
			// This migrates an older copy once. When the base is the plain documents path, the old
			// and new paths are the same, so nothing is copied.
			if (tmpCheckDocuments && !File.Exists(this.itsFilePath)) {
				string tmpOldPath = Path.Combine(Path.Combine(Path.Combine(tmpDocumentsPath, "fenrilix"), this.itsFolderName), this.itsFileName);
				if (File.Exists(tmpOldPath)) {
					try {
						File.Copy(tmpOldPath, this.itsFilePath);
					}
					catch (System.Exception) {
						// ここで捕獲したら、何もしない
					}
				}
			}
		}
	}

	/// <summary>
	/// This is ignored when the folder could not be created. An empty name disables reading and
	/// writing.
	/// </summary>
	public void SetFileName(string theFileName) {
		if (this.itsFolderPath != "") {
			this.itsFileName = theFileName;
			if (this.itsFileName == "") {
				this.itsFilePath = "";
				this.itsFileAvailFlag = false;
			}
			else {
				this.itsFilePath = Path.Combine(this.itsFolderPath, this.itsFileName);
				this.itsFileAvailFlag = true;
			}
		}
	}

	public void WriteString(string theData) {
		if (this.itsFileAvailFlag) {
			try {
				File.WriteAllText(this.itsFilePath, theData);
			}
			catch (System.Exception) {
				// ここで捕獲したら、全体的に保存失敗の処理に移行
			}
		}
	}

	/// <summary>
	/// Returns an empty string on failure, which cannot be told apart from an empty file.
	/// </summary>
	public string ReadString() {
		string tmpString = "";
		if (this.itsFileAvailFlag) {
			try {
				tmpString = File.ReadAllText(this.itsFilePath);
			}
			catch (System.Exception) {
				// ここで捕獲したら、全体的に取得失敗の処理に移行
			}
		}
		return tmpString;
	}

	public void WriteBytes(byte[] theData) {
		if (this.itsFileAvailFlag) {
			try {
				File.WriteAllBytes(this.itsFilePath, theData);
			}
			catch (System.Exception) {
				// ここで捕獲したら、全体的に保存失敗の処理に移行
			}
		}
	}

	/// <summary>
	/// Returns null on failure, while an empty file gives an empty array.
	/// </summary>
	public byte[] ReadBytes() {
		byte[] tmpReadBytes = null;
		if (this.itsFileAvailFlag) {
			try {
				tmpReadBytes = File.ReadAllBytes(this.itsFilePath);
			}
			catch (System.Exception) {
				// ここで捕獲したら、全体的に取得失敗の処理に移行
			}
		}
		return tmpReadBytes;
	}
}
