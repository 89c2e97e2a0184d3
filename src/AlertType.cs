/// <summary>
/// Alert kinds; only one member, _3GDataUse, is defined.
/// </summary>
public enum AlertType {
	_3GDataUse,
}
