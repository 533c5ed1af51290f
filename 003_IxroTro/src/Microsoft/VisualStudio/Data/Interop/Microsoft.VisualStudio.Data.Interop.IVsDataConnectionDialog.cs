namespace Microsoft.VisualStudio.Data.Interop
{
  /// <summary>
  /// Defines the methods and properties required to show a pluggable connection dialog.
  /// </summary>
  [System.Runtime.InteropServices.Guid("D28E7C82-D366-4FD0-B5AE-FC643164E50F")]
  [System.Runtime.InteropServices.TypeIdentifier]
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
  [System.Runtime.InteropServices.ComImport]
  public interface IVsDataConnectionDialog
  {
    /// <summary>
    /// Gets or sets the GUID of the selected source.
    /// </summary>
    /// <returns>
    /// A GUID that uniquely identifies the selected source.
    /// </returns>
    System.Guid SelectedSource
    {
      // The GUID is returned by value; setting it selects the source shown in the dialog.
      get;
      [param: System.Runtime.InteropServices.In] set;
    }

    /// <summary>
    /// Gets or sets the GUID of the selected provider.
    /// </summary>
    /// <returns>
    /// A GUID that uniquely identifies the selected provider.
    /// </returns>
    System.Guid SelectedProvider
    {
      get;
      [param: System.Runtime.InteropServices.In] set;
    }

    /// <summary>
    /// Gets or sets the display string for the current connection properties.
    /// </summary>
    /// <returns>
    /// The display string for the current connection properties.
    /// </returns>
    string DisplayConnectionString
    {
      // The string crosses the COM boundary as a BSTR in both directions.
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
      get;
      [param: System.Runtime.InteropServices.In]
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set;
    }

    /// <summary>
    /// Adds every available data source to the dialog's choices before it is shown.
    /// </summary>
    void AddAllSources();

    /// <summary>
    /// Shows the connection dialog.
    /// </summary>
    bool ShowDialog();

    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
    void Dispose();
  }
}
