/*
 * Splits a device query error message at its first space into a code and the following text,
 * giving null for both when no space exists.
 */
using System;

namespace MPSBilling {

[Serializable]
public class DeviceQueryGeneralException:DeviceQueryException {
	const long serialVersionUID = 3256446923417073457L;

	public override string Code {
		get {
			string s=Message;
			string code=null;
			// For "E5 Toner low", Code is "E5" and Verbage is "Toner low".
			int i=s.IndexOf(' ');
			if(i!=(-1)) {
				code=s.Substring(0,i);
			}
			return(code);
		}
	}

	public override string Verbage {
		get {
			string s=Message;
			string verbage=null;
			int i=s.IndexOf(' ');
			if(i!=(-1)) {
				verbage=s.Substring(i+1);
			}
			return(verbage);
		}
	}

	public DeviceQueryGeneralException() {
	}

	public DeviceQueryGeneralException(string msg):base(msg) {
	}
}
}
