namespace Microsoft.VisualStudio.Data.Interop
{
  /// <summary>
  /// Defines the methods required to create connection dialogs.
  /// </summary>
  [System.Runtime.InteropServices.TypeIdentifier]
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
  [System.Runtime.InteropServices.Guid("D77E81FC-873E-4283-A0F8-CF1CCE8CC42B")]
  [System.Runtime.InteropServices.ComImport]
  public interface IVsDataConnectionDialogFactory
  {
    /// <summary>
    /// Creates a connection dialog.
    /// </summary>
    /// <returns>
    /// An <see cref="T:Microsoft.VisualStudio.Data.Interop.IVsDataConnectionDialog"/> object that 
    /// abstracts the connection dialog and allows it to be shown.
    /// </returns>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    IVsDataConnectionDialog CreateConnectionDialog();
  }
}
