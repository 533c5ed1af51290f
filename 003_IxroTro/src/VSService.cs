/*
 * Fetches a service from a COM IServiceProvider, using one GUID as both the service id and the
 * interface id. A failing HRESULT is thrown as an exception. On success the pointer is wrapped as
 * a managed object and the reference QueryService added is released. A zero pointer gives null.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using System.Runtime.InteropServices;

namespace IxroTro
{
    class VSService
    {
        internal static object GetService(object serviceProvider, Type type)
        {
            return GetService(serviceProvider, type.GUID);
        }

        internal static object GetService(object serviceProvider, Guid guid)
        {
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)serviceProvider;
            IntPtr service = IntPtr.Zero;
            Guid serviceGuid = guid;
            Guid interfaceGuid = guid;
            int hr = sp.QueryService(ref serviceGuid, ref interfaceGuid, out service);
            Object outObject = null;
            if (hr != 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
            else if (service != IntPtr.Zero)
            {
                outObject = Marshal.GetObjectForIUnknown(service);
                Marshal.Release(service);
            }
            return outObject;
        }
    }
}
