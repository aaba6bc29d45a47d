/// <summary>
/// Global delegate taking a sender object and a property name string.
/// </summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
