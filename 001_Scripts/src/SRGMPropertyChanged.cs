/// <summary>
/// Signature for a property-change notification that carries the sender and the changed property's
/// name.
/// </summary>
public delegate void SRGMPropertyChanged(object sender, string propertyName);
