/*
 * Separate exception type for device query failures, carrying only an optional message.
 */
using System;

namespace MPSBilling {

[Serializable]
public class DeviceQueryUnsupportedOidException:DeviceQueryException {
	public DeviceQueryUnsupportedOidException() {
	}

	public DeviceQueryUnsupportedOidException(string msg):base(msg) {
	}
}
}
