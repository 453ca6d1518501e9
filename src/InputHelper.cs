namespace InputHelper
{
	public enum InputDeviceTypes { Remote, Controller, Device, Touch }

	// Inputs that are neither a Rewired player ("cid_<id>") nor a phone ("did_<clientId>").
	public enum InputTypeIds { Touch }
}
