/*
 * Static DisplayLog prints prefixed text only in the editor and only after an instance with
 * isEnable set has run Awake; otherwise calls are dropped.
 */
using UnityEngine;

public class LogHandler : MonoBehaviour {

	[SerializeField]
	private		bool				isEnable;
	private	static	LogHandler	itsInstance;

	void Awake () {
		if (isEnable && Application.isEditor) {
			itsInstance = this;
			print("LogHandler is enable. "+gameObject.name);
		} else {
			itsInstance = null;
		}
	}
	
	private void LogOutput(string theLog) {
		print ("<Log> "+theLog);
	}

	public static void DisplayLog(string theLog) {
		if (itsInstance != null) {
			itsInstance.LogOutput(theLog);
		}
	}
}
