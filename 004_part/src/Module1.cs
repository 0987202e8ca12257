/*
 * Collects the native entry points this module binds to and the managed helpers built on them.
 * Native objects are read through fixed 4-byte offsets. The string-conversion helpers keep a
 * buffer pointer at offset 0 with a 128-element inline buffer behind it. Byte vectors keep begin,
 * used-end and capacity-end pointers at offsets 4, 8 and 12, and MemBuff keeps a data pointer at 0
 * and a byte size at 4. Base64 helpers size and decode text, paired routines obscure and restore
 * byte arrays, and PRNG helpers wrap OpenSSL's RAND calls. Startup code counts module users in mw,
 * stores each phase's failure text in a GC handle for the error report, and lets the unload
 * handler run the exit callback only once.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1 {
    /// <summary>
    /// FixedAddressValueType keeps each of these statics at one address for the field's whole
    /// lifetime, so native code can hold pointers to them. OnAppDomainUnload swaps this field to 1
    /// with Interlocked.Exchange, so only the first caller that finds it at 0 runs the exit
    /// callback. ResetExitFlag sets it back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int exitSignalled;
    /// <summary>
    /// ResetLoadState sets this back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static StartupSupport.Progress.State loadState;
    /// <summary>
    /// ResetRegisteredFlag clears this to false.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool isRegistered;
    /// <summary>
    /// ResetUnloadState sets this back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static StartupSupport.Progress.State unloadState;
    /// <summary>
    /// OnAppDomainUnload checks this gate first. While it is 0, the handler does nothing: it leaves
    /// exitSignalled unset, leaves the user count alone and skips the callback. ResetUnloadFlag
    /// clears it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int exitCallbackEnabled;
    /// <summary>
    /// ResetRegistrationState sets this back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static StartupSupport.Progress.State registrationState;
    /// <summary>
    /// ResetDomainState sets this back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static StartupSupport.Progress.State domainState;
    /// <summary>
    /// Capacity of the app-domain exit list, counted in entries. _initatexit_app_domain sets it to
    /// 32 when it allocates the 128-byte list, which gives 4 bytes per entry.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static StartupSupport.NativeHandle managedHandle;
    /// <summary>
    /// Start of the app-domain exit list, held in _encode_pointer form, so it has to go through
    /// _decode_pointer before it is dereferenced.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// End of the filled part of the exit list. _initatexit_app_domain sets it equal to the start,
    /// and equal start and end mean the list is empty.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// This method is declared without DllImport and flagged Unmanaged, so its body is native code
    /// bound through the module rather than a named DLL export. PreserveSig hands callers the raw
    /// unsigned return with no HRESULT translation.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    public static extern uint _wWinMainCRTStartup();

    /// <summary>
    /// ThisCall passes the first pointer argument as the native object's this pointer. The four xp
    /// overloads differ only in the arguments after it, and C# picks one from the argument types at
    /// each call site.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ab* xp(std.ab* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ab* xp(std.ab* p0, sbyte* p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ab* xp(std.ab* p0, sbyte* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ab* xp(std.ab* p0, std.ab* p1);

    /// <summary>
    /// ThisCall again: the std.ab pointer is the object the call acts on.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void xq(std.ab* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ab* xr(std.ab* p0, std.ab* p1);

    /// <summary>
    /// Returns a narrow character pointer. GetExceptionMessage calls it on the std.ab member at
    /// offset 16 of a SecurityException.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* xs(std.ab* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe uint xt(std.ab* p0);

    /// <summary>
    /// The two xu overloads take a std.ae object plus a UTF-16 pointer, with or without a length.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ae* xu(std.ae* p0, char* p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ae* xu(std.ae* p0, char* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void xv(std.ae* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ae* xw(std.ae* p0, std.ae* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe char* xx(std.ae* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe uint xy(std.ae* p0);

    /// <summary>
    /// xz has two NativeHandle overloads. AssignAllocator uses the two-pointer form and passes its
    /// holder as the first pointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.NativeHandle* xz(std.NativeHandle* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.NativeHandle* xz(std.NativeHandle* p0, std.NativeHandle* p1);

    /// <summary>
    /// ReleaseStorage calls ya with the vector itself, its first-element pointer and its capacity
    /// in bytes, and only after DeallocateRange has run over the used range.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void ya(std.NativeHandle* p0, sbyte* p1, uint p2);

    /// <summary>
    /// ReserveStorage stores yb's returned pointer as the vector's first element and derives the
    /// used-end and capacity-end pointers from it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* yb(std.NativeHandle* p0, uint p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ao* yc(std.ao* p0, std.NativeHandle* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void yd(std.ab* p0, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ab* ye(std.ab* p0, uint p1, sbyte p2);

    /// <summary>
    /// GetAllocationSize returns yf's value unchanged. ReserveStorage calls yb only when that value
    /// is at least the requested capacity.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe uint yf(std.NativeHandle* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ac* yg(std.ab* p0, std.ac* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ac* yh(std.ab* p0, std.ac* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ab* yi(std.ab* p0, std.ac p1, std.ac p2, std.ab* p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void yj(std.ab* p0, uint p1);

    /// <summary>
    /// The allocation size is a 32-bit value, matching the 4-byte pointer fields that the helpers
    /// below read and write.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void* @new(uint p0);

    /// <summary>
    /// The __Cxx entry points belong to the C++ runtime's exception support. Exception objects and
    /// records cross the boundary as untyped void pointers.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern int __CxxQueryExceptionSize();

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int __CxxDetectRethrow(void* p0);

    /// <summary>
    /// Releases an initialized critical section. DestroyCriticalSection passes its ATL wrapper
    /// through as the raw section, so the section must start at offset 0 of the wrapper.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Raises a native C++ exception from the exception object and its throw-info descriptor.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    /// <summary>
    /// Native operator delete. DisposeMemBuff uses it to release the MemBuff object itself when
    /// flag bit 1 is set.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void delete(void* p0);

    /// <summary>
    /// Reads the calling thread's last Win32 error code. ThrowLastWin32Error and both string
    /// converters call it right after a failed call, before anything else can overwrite the value.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern uint GetLastError();

    /// <summary>
    /// Counts UTF-16 units up to the terminator, not including it. ConvertWideToAnsi adds 1 so that
    /// the terminator is converted too.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int lstrlenW(char* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// Returns the number of UTF-16 units written, or 0 on failure. With a null output and size 0
    /// it returns the size needed instead, and ConvertAnsiToWide relies on that to size its retry.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

    /// <summary>
    /// FreeBuffer and FreeMemBuff both pass their pointers to yk.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void yk(void* p0);

    /// <summary>
    /// Resizes a block to count times size bytes and zero-fills any growth. On failure it returns
    /// null and leaves the old block allocated, which matters to the buffer helpers that call it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void* _recalloc(void* p0, uint p1, uint p2);

    /// <summary>
    /// Returns the number of bytes written, or 0 on failure. A null output with size 0 returns the
    /// required size. ConvertWideToAnsi passes null for the trailing default-character and
    /// used-default pointers.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// Zero-filled allocation of count times size bytes. The Allocate buffer helpers use it when
    /// moving from the inline buffer to the heap.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void* calloc(uint p0, uint p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void free(void* p0);

    /// <summary>
    /// Native-bodied like _wWinMainCRTStartup. SplitIntoLenVals and every byte-obscuring routine
    /// below take their output block from yl, passing a byte count.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    public static extern unsafe void* yl(uint p0);

    /// <summary>
    /// Counts bytes up to the terminator, not including it. ConvertAnsiToWide adds 1 so that the
    /// terminator is converted as well.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int lstrlenA(sbyte* p0);

    /// <summary>
    /// The three ym overloads act on a native std.exception object: one copies from another
    /// exception, one takes no extra arguments, and one takes a string pointer pointer with an int.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.exception* ym(std.exception* p0, std.exception* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.exception* ym(std.exception* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void yn(std.exception* p0);

    /// <summary>
    /// Copies count bytes and handles overlapping ranges. The copy helpers pass the same value as
    /// both the destination size and the count, so memmove_s's size check always passes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe uint yo(sbyte* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool yp(int* p0, int* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern int yq();

    /// <summary>
    /// These imports act on a native std.ios_base object passed as this.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool yr(std.ios_base* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int ys(std.ios_base* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int yt(std.ios_base* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int yt(std.ios_base* p0, int p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void yu(std.ad* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void yv(std.ag* p0, int p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.af* yw(std.ag* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ah* yx(std.ah* p0, int p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ah* yx(std.ah* p0, uint p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ah* yy(std.ah* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ad* yz(std.ad* p0, int p1, int p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ab* za(std.ad* p0, std.ab* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int zb(std.af* p0, sbyte p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void zc(std.af* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte zd(std.ag* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void ze(std.af* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ah* zf(std.ag* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void zg(std.ah* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int zh(std.af* p0, sbyte* p1, int p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern bool zi();

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.exception* ym(std.exception* p0, sbyte** p1, int p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe std.ah* zj(std.ah* p0, std.ab* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void* memcpy(void* p0, void* p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe uint strlen(sbyte* p0);

    /// <summary>
    /// Returns OpenSSL's MD5 digest descriptor, the kind of digest EVP_BytesToKey expects.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe env_md_st* EVP_md5();

    /// <summary>
    /// Prepares a cipher context for an Init call. EVP_CIPHER_CTX_cleanup releases whatever the
    /// context holds afterwards.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void EVP_CIPHER_CTX_init(evp_cipher_ctx_st* p0);

    /// <summary>
    /// Writes the last block with padding removed. It returns 0 when the padding does not check
    /// out, which is what a wrong key usually produces.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int EVP_DecryptFinal(evp_cipher_ctx_st* p0, byte* p1, int* p2);

    /// <summary>
    /// The Update calls take the context, the output buffer, a pointer that receives the output
    /// length, the input and the input length.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int EVP_DecryptUpdate(evp_cipher_ctx_st* p0, byte* p1, int* p2, byte* p3, int p4);

    /// <summary>
    /// The Init calls take the context, the cipher, the key bytes and the IV bytes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int EVP_EncryptInit(evp_cipher_ctx_st* p0, evp_cipher_st* p1, byte* p2, byte* p3);

    /// <summary>
    /// Three-key triple DES in CBC mode, which uses a 24-byte key, an 8-byte IV and 8-byte blocks.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe evp_cipher_st* EVP_des_ede3_cbc();

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int EVP_CIPHER_CTX_cleanup(evp_cipher_ctx_st* p0);

    /// <summary>
    /// May write up to the input length plus one block minus one byte, so the output buffer needs
    /// that much room.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int EVP_EncryptUpdate(evp_cipher_ctx_st* p0, byte* p1, int* p2, byte* p3, int p4);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int EVP_DecryptInit(evp_cipher_ctx_st* p0, evp_cipher_st* p1, byte* p2, byte* p3);

    /// <summary>
    /// Writes the final padded block, at most one block, and reports its length through the
    /// pointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int EVP_EncryptFinal(evp_cipher_ctx_st* p0, byte* p1, int* p2);

    /// <summary>
    /// Derives a key and IV from passphrase bytes using the given digest, an optional 8-byte salt
    /// and an iteration count. It returns the key length.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int EVP_BytesToKey(evp_cipher_st* p0, env_md_st* p1, byte* p2, byte* p3, int p4, int p5, byte* p6, byte* p7);

    /// <summary>
    /// Reads the oldest queued OpenSSL error with its file, line and data, and leaves it in the
    /// queue. ERR_get_error_line_data reads the same fields and removes the entry.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe uint ERR_peek_error_line_data(sbyte** p0, int* p1, sbyte** p2, int* p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void ERR_load_crypto_strings();

    /// <summary>
    /// Writes readable text for an error code into a buffer whose given length includes the
    /// terminator.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void ERR_error_string_n(uint p0, sbyte* p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe uint ERR_get_error_line_data(sbyte** p0, int* p1, sbyte** p2, int* p3);

    /// <summary>
    /// Frees the state of OpenSSL's random generator. CleanupPRNG calls only this.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void RAND_cleanup();

    /// <summary>
    /// Fills a buffer from a provider handle opened by CryptAcquireContextA. The handle is a 32-bit
    /// uint here, in line with the 4-byte layout used throughout.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int CryptGenRandom(uint p0, uint p1, byte* p2);

    /// <summary>
    /// The arguments are the handle output, container name, provider name, provider type and flags.
    /// CryptReleaseContext closes the handle.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int CryptAcquireContextA(uint* p0, sbyte* p1, sbyte* p2, uint p3, uint p4);

    /// <summary>
    /// Returns 1 on success. InitializePRNG and FillRandomBytes both treat only a 0 return as
    /// failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int RAND_bytes(byte* p0, int p1);

    /// <summary>
    /// Mixes caller-supplied bytes into the generator's seed pool.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void RAND_seed(void* p0, int p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern int CryptReleaseContext(uint p0, uint p1);

    /// <summary>
    /// Returns 1 once the generator holds enough seed material. IsPRNGReady turns the result into a
    /// bool.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern int RAND_status();

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    public static extern unsafe void* _getFiberPtrId();

    /// <summary>
    /// Ends the process with a runtime error message chosen by number.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void _amsg_exit(int p0);

    /// <summary>
    /// Initializes the stack-buffer security cookie value.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    public static extern void __security_init_cookie();

    /// <summary>
    /// Suspends the calling thread for the given number of milliseconds.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// LoadNativeModule passes zk the failure text held in the support handle, together with the
    /// caught exception or null. The two overloads differ only in whether an exception argument is
    /// passed.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void zk(string p0, System.Exception p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void zk(string p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void zl();

    /// <summary>
    /// OnFailureCleanup calls zm with the original failure and the exception thrown during cleanup,
    /// or null for the second when that exception is not a System.Exception.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void zm(System.Exception p0, System.Exception p1);

    /// <summary>
    /// OnRegisterUnloadEventsFailed passes an EventHandler bound to OnAppDomainUnload to zn.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void zn(System.EventHandler p0);

    /// <summary>
    /// Runs the C runtime's exit-time cleanup without ending the process. OnNativeExit calls it
    /// only while mz is set.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void _cexit();

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern void terminate();

    /// <summary>
    /// Encodes a pointer with a per-process secret. _decode_pointer reverses the encoding, and
    /// _encoded_null gives the encoded form of null.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void* _encode_pointer(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void* _decode_pointer(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    public static extern unsafe void* _encoded_null();


    /// <summary>
    /// Builds an HRESULT from a Win32 error code. Values whose signed form is 0 or negative pass
    /// through unchanged, so 0 stays 0 and codes that already have the high bit set are returned as
    /// they are.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint error) {
        uint value;
        if ((int)error <= 0) {
            value = error;
        } else {
            // Keeps the low 16 bits, sets the facility field to 7 and sets the failure bit. Error
            // 5 becomes 0x80070005, which is -2147024891. Any bits above the low 16 are dropped,
            // so 0x12345 becomes 0x80072345.
            value = (error & 65535u) | 458752u | 2147483648u;
        }
        int result = (int)value;
        return result;
    }

    /// <summary>
    /// Stores hr in the first 4 bytes of the exception object and returns the same pointer, so the
    /// call can be chained.
    /// </summary>
    internal static unsafe ATL.CAtlException* SetExceptionHResult(ATL.CAtlException* exception, int hr) {
        *(int*)exception = hr;
        return exception;
    }

    /// <summary>
    /// Converts the thread's current last error and passes the HRESULT to ob. If the last error is
    /// 0, ob receives 0, so callers must invoke this straight after the failing API.
    /// </summary>
    internal static void ThrowLastWin32Error() {
        uint error;
        error = GetLastError();
        ob(HRESULT_FROM_WIN32(error));
    }

    /// <summary>
    /// Deletes the critical section embedded at the start of the ATL wrapper. The method always
    /// returns 0.
    /// </summary>
    internal static unsafe int DestroyCriticalSection(ATL.CComCriticalSection* section) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)section);
        int result = 0;
        return result;
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static unsafe ATL.CAtlReleaseManagedClassFactories* GetReleaseFactories(ATL.CAtlReleaseManagedClassFactories* factories) {
        return factories;
    }

    /// <summary>
    /// Estimates the Base64 text length for nSrcLen input bytes. Flag value 1 suppresses the
    /// partial-group allowance, and flag value 2 suppresses the line-break allowance.
    /// </summary>
    internal static int GetBase64EncodedLength(int nSrcLen, uint dwFlags) {
        int length, remainder, lineBreaks;
        // The input length is multiplied by 4 in 64 bits, so that lengths whose fourfold value
        // exceeds int.MaxValue are detected instead of wrapping. For example, 600000000 gives
        // 2400000000 and takes the ob path.
        long scaled = (long)nSrcLen * 4L;
        int fits;
        if (scaled <= 2147483647L) {
            fits = 1;
        } else {
            fits = 0;
        }
        if (fits == 0) {
            ob(-2147467259);
        }
        // Converts four-thirds of the input to an int. Ten bytes give 40 / 3 = 13 characters.
        length = (int)(scaled / 3L);
        // Without flag value 1, nSrcLen % 3 is added for the partial final group. Ten bytes add 1,
        // making 14.
        if ((dwFlags & 1u) == 0u) {
            length = length + nSrcLen % 3;
        }
        // The line count is taken before the rounding below, one per 76 characters plus one.
        // Fourteen characters give 1.
        lineBreaks = length / 76 + 1;
        remainder = length % 76;
        // Rounds a length that falls mid-group up to the next multiple of 4. For 14, the remainder
        // 2 adds 2 to make 16. A length that is an exact multiple of 76 is left alone.
        if (remainder != 0 && remainder % 4 != 0) {
            length = length + (4 - remainder % 4);
        }
        // Each line break is counted as two characters.
        lineBreaks = lineBreaks * 2;
        // Without flag value 2, the break characters are added. Ten bytes with flags 0 end at 16 +
        // 2 = 18. With flags 3 they end at 16, because 13 rounds up to 16 and no breaks are added.
        if ((dwFlags & 2u) == 0u) {
            length = length + lineBreaks;
        }
        return length;
    }

    /// <summary>
    /// Returns its input unchanged.
    /// </summary>
    internal static int PassThroughLength(int nSrcLen) {
        int length = nSrcLen;
        return length;
    }

    /// <summary>
    /// Maps one character of the standard Base64 alphabet to its 6-bit value: 'A'..'Z' to 0..25,
    /// 'a'..'z' to 26..51, '0'..'9' to 52..61, '+' to 62 and '/' to 63. For example, 'a' (97) gives
    /// 26 and '9' (57) gives 61.
    /// </summary>
    internal static int DecodeBase64Char(uint ch) {
        int value;
        if (ch >= 65u && ch <= 90u) {
            value = (int)ch - 65;
        } else if (ch >= 97u && ch <= 122u) {
            value = (int)ch - 97 + 26;
        } else if (ch >= 48u && ch <= 57u) {
            value = (int)ch - 48 + 52;
        } else if (ch == 43u) {
            value = 62;
        } else if (ch == 47u) {
            value = 63;
        } else {
            // Every other character, including '=', spaces, CR, LF and NUL, gives -1, which the
            // decoder treats as "skip".
            value = -1;
        }
        return value;
    }

    /// <summary>
    /// Decodes Base64 text into pbDest. *pnDestLen is the destination capacity on entry and the
    /// number of decoded bytes on return, even when they did not all fit. The method returns 1 only
    /// if every byte was written.
    /// </summary>
    internal static unsafe int Base64DecodeInternal(sbyte* szSrc, int nSrcLen, byte* pbDest, int* pnDestLen) {
        int result;
        // A null source or null length pointer returns 0 without writing anything.
        if (szSrc == null || pnDestLen == null) {
            result = 0;
        } else {
            sbyte* srcEnd = (sbyte*)((nint)szSrc + nSrcLen);
            int written = 0;
            int overflow;
            // A null destination starts in the overflow state. In that case the pass only counts
            // bytes, so the call acts as a size query: *pnDestLen receives the full length and the
            // result is 0.
            if (pbDest == null) {
                overflow = 1;
            } else {
                overflow = 0;
            }
            // A NUL ends decoding only when it is met at the start of a four-character group.
            // Inside a group it is skipped like any other invalid character, so nSrcLen must bound
            // the readable text.
            while ((nuint)(nint)szSrc < (nuint)(nint)srcEnd && *szSrc != 0) {
                uint accumulator = 0u;
                int bits = 0;
                // Collects up to four valid characters into one group. The group ends early when
                // the source runs out.
                for (int i = 0; i < 4; i = i + 1) {
                    if ((nuint)(nint)szSrc >= (nuint)(nint)srcEnd) {
                        break;
                    }
                    int value = DecodeBase64Char((uint)(*szSrc));
                    szSrc = (sbyte*)((nint)szSrc + 1);
                    // Rewinding i means skipped characters do not count toward the four, so
                    // "TW\r\nE=" still groups T, W and E together.
                    if (value == -1) {
                        i = i - 1;
                        continue;
                    }
                    // Each valid character adds 6 bits at the bottom of the accumulator. For
                    // "TWE=", T=19, W=22 and E=4 give 0x13584 with bits 18.
                    accumulator = accumulator << 6;
                    accumulator = accumulator | (uint)value;
                    bits = bits + 6;
                }
                // Once the output would pass the capacity, overflow stays set. Later groups are
                // still counted into written but no longer stored.
                if (overflow == 0 && written + bits / 8 > *pnDestLen) {
                    overflow = 1;
                }
                // Left-aligns the collected bits in a 24-bit window. 0x13584 shifted by 24 - 18 =
                // 6 becomes 0x4D6100.
                accumulator = accumulator << 24 - bits;
                // Emits bits / 8 whole bytes. Eighteen bits give 2 bytes, twelve give 1, and six
                // give none, so a lone trailing character produces nothing.
                for (int i = 0; i < bits / 8; i = i + 1) {
                    // Each byte is taken from bits 16..23 before the next shift. 0x4D6100 yields
                    // 0x4D and then 0x61, which is "Ma".
                    if (overflow == 0) {
                        *(sbyte*)pbDest = (sbyte)(((int)accumulator & 16711680) >> 16);
                        pbDest = (byte*)((nint)pbDest + 1);
                    }
                    accumulator = accumulator << 8;
                    written = written + 1;
                }
            }
            *pnDestLen = written;
            // Returns 0 when the buffer was too small or absent. *pnDestLen then holds the size
            // that was needed.
            if (overflow != 0) {
                result = 0;
            } else {
                result = 1;
            }
        }
        return result;
    }

    /// <summary>
    /// The body is empty, so calling it leaves the guard untouched.
    /// </summary>
    internal static unsafe void DisposeScopeGuard(util.ScopeGuardImplBase* guard) {
    }

    /// <summary>
    /// Writes 0 to the first byte of the guard and returns the same pointer.
    /// </summary>
    internal static unsafe util.ScopeGuardImplBase* InitScopeGuard(util.ScopeGuardImplBase* guard) {
        *(sbyte*)guard = 0;
        return guard;
    }

    /// <summary>
    /// Passes the buffer to yk.
    /// </summary>
    internal static unsafe void FreeBuffer(byte* buf) {
        yk((void*)buf);
    }

    /// <summary>
    /// Stores the object pointer, truncated to 32 bits, in the holder's first field.
    /// GetObscurityPointerValue reads it back.
    /// </summary>
    internal static unsafe std.ai* SetObscurityPointer(std.ai* holder, Obscurity.IObscurity* _Ptr) {
        *(int*)holder = (int)_Ptr;
        return holder;
    }

    /// <summary>
    /// Reads the stored pointer through GetObscurityPointerValue.
    /// </summary>
    internal static unsafe Obscurity.IObscurity* GetObscurityObject(std.ai* holder) {
        Obscurity.IObscurity* obscurity;
        obscurity = GetObscurityPointerValue(holder);
        return obscurity;
    }

    /// <summary>
    /// Aims the buffer pointer at the inline 128-character storage at offset 4 before converting.
    /// AllocateWideBuffer then sees "currently inline" rather than an uninitialised pointer that it
    /// would try to resize or free.
    /// </summary>
    internal static unsafe ATL.aj* InitAnsiToWide(ATL.aj* conversion, sbyte* psz, uint nCodePage) {
        *(int*)conversion = (int)((nint)conversion + 4);
        ConvertAnsiToWide(conversion, psz, nCodePage);
        return conversion;
    }

    /// <summary>
    /// Releases the converted text only when the pointer has moved off the inline storage to the
    /// heap.
    /// </summary>
    internal static unsafe void FreeWideConversion(ATL.aj* conversion) {
        FreeDynamicBuffer((char*)*(int*)conversion, (char*)((nint)conversion + 4), 128);
    }

    /// <summary>
    /// Returns the current text pointer. It is null when the source string was null.
    /// </summary>
    internal static unsafe char* GetWideBuffer(ATL.aj* conversion) {
        char* buffer = (char*)*(int*)conversion;
        return buffer;
    }

    /// <summary>
    /// Frees the vector's storage and leaves all three pointers null.
    /// </summary>
    internal static unsafe void ResetBuffer(std.al* vector) {
        ReleaseStorage(vector);
    }

    /// <summary>
    /// Copies the first-element pointer at offset 4 into the iterator and returns the iterator.
    /// </summary>
    internal static unsafe std.z* SetFirstElement(std.al* vector, std.z* iterator) {
        int first = *(int*)((nint)vector + 4);
        AssignPointer(iterator, (sbyte*)first);
        std.z* result = iterator;
        return result;
    }

    /// <summary>
    /// Copies the used-end pointer at offset 8 into the iterator and returns the iterator.
    /// </summary>
    internal static unsafe std.z* SetLastElement(std.al* vector, std.z* iterator) {
        int last = *(int*)((nint)vector + 8);
        AssignPointer(iterator, (sbyte*)last);
        std.z* result = iterator;
        return result;
    }

    /// <summary>
    /// Forwards the new size to pj with a zero byte as the last argument.
    /// </summary>
    internal static unsafe void ResizeBuffer(std.al* vector, uint _Newsize) {
        pj(vector, _Newsize, (sbyte)0);
    }

    /// <summary>
    /// Returns the number of used bytes, end minus begin. A vector whose begin pointer is null
    /// reports 0. A begin of 0x1000 and an end of 0x1010 give 16.
    /// </summary>
    internal static unsafe uint GetSize(std.al* vector) {
        int size;
        if (*(int*)((nint)vector + 4) == 0) {
            size = 0;
        } else {
            size = *(int*)((nint)vector + 8) - *(int*)((nint)vector + 4);
        }
        uint result = (uint)size;
        return result;
    }

    /// <summary>
    /// Returns begin plus _Pos with no range check, so the caller must keep _Pos below GetSize.
    /// </summary>
    internal static unsafe sbyte* GetAt(std.al* vector, uint _Pos) {
        sbyte* element = (sbyte*)(*(int*)((nint)vector + 4) + (int)_Pos);
        return element;
    }

    /// <summary>
    /// Aims the buffer pointer at the inline 128-byte storage at offset 4 before converting, for
    /// the same reason as InitAnsiToWide.
    /// </summary>
    internal static unsafe ATL.am* InitWideToAnsi(ATL.am* conversion, char* psz, uint nCodePage) {
        *(int*)conversion = (int)((nint)conversion + 4);
        ConvertWideToAnsi(conversion, psz, nCodePage);
        return conversion;
    }

    /// <summary>
    /// Releases the converted text only when it lives on the heap rather than in the inline
    /// storage.
    /// </summary>
    internal static unsafe void FreeAnsiConversion(ATL.am* conversion) {
        FreeDynamicBufferA((sbyte*)*(int*)conversion, (sbyte*)((nint)conversion + 4), 128);
    }

    /// <summary>
    /// Returns the current text pointer. It is null when the source string was null.
    /// </summary>
    internal static unsafe sbyte* GetAnsiBuffer(ATL.am* conversion) {
        sbyte* buffer = (sbyte*)*(int*)conversion;
        return buffer;
    }

    /// <summary>
    /// Reads the holder's first field back as an object pointer.
    /// </summary>
    internal static unsafe Obscurity.IObscurity* GetObscurityPointerValue(std.ai* holder) {
        Obscurity.IObscurity* obscurity = (Obscurity.IObscurity*)*(int*)holder;
        return obscurity;
    }

    /// <summary>
    /// Converts a NUL-terminated narrow string in the given code page into the holder's UTF-16
    /// buffer. A null source just stores a null buffer pointer.
    /// </summary>
    internal static unsafe void ConvertAnsiToWide(ATL.aj* conversion, sbyte* psz, uint nCodePage) {
        if (psz == null) {
            *(int*)conversion = 0;
        } else {
            int bufferLength;
            // The length includes the terminator, so the output is NUL-terminated and the first
            // guess is one UTF-16 unit per byte. "abc" needs 4 units, which fit the 128-unit
            // inline buffer.
            int length = lstrlenA(psz) + 1;
            bufferLength = length;
            AllocateWideBuffer((char**)conversion, bufferLength, (char*)((nint)conversion + 4), 128);
            int failed;
            if (0 == MultiByteToWideChar(nCodePage, 0u, psz, length, (char*)*(int*)conversion, bufferLength)) {
                failed = 1;
            } else {
                failed = 0;
            }
            // Only error 122 leads to a second try: the converter is asked for the exact size, the
            // buffer is resized, and the conversion runs again.
            if (failed != 0 && GetLastError() == 122u) {
                bufferLength = MultiByteToWideChar(nCodePage, 0u, psz, length, null, 0);
                AllocateWideBuffer((char**)conversion, bufferLength, (char*)((nint)conversion + 4), 128);
                if (0 == MultiByteToWideChar(nCodePage, 0u, psz, length, (char*)*(int*)conversion, bufferLength)) {
                    failed = 1;
                } else {
                    failed = 0;
                }
            }
            // Any other failure, or a failed second attempt, is reported through
            // ThrowLastWin32Error while the last error is still current.
            if (failed != 0) {
                ThrowLastWin32Error();
            }
        }
    }

    /// <summary>
    /// Resets a vector to empty. Storage is torn down only when the begin pointer is non-null, but
    /// all three pointers are zeroed either way.
    /// </summary>
    internal static unsafe void ReleaseStorage(std.al* vector) {
        if (*(int*)((nint)vector + 4) != 0) {
            // The used range is processed first, and the whole block is then passed to ya with its
            // capacity in bytes, capacity end minus begin.
            DeallocateRange(vector, (sbyte*)*(int*)((nint)vector + 4), (sbyte*)*(int*)((nint)vector + 8));
            ya((std.NativeHandle*)vector, (sbyte*)*(int*)((nint)vector + 4), (uint)(*(int*)((nint)vector + 12) - *(int*)((nint)vector + 4)));
        }
        *(int*)((nint)vector + 4) = 0;
        *(int*)((nint)vector + 8) = 0;
        *(int*)((nint)vector + 12) = 0;
    }

    /// <summary>
    /// Passes the holder and the source to xz and returns the holder.
    /// </summary>
    internal static unsafe std.ap* AssignAllocator(std.ap* holder, std.NativeHandle* _Al) {
        xz((std.NativeHandle*)holder, _Al);
        return holder;
    }

    /// <summary>
    /// Stores the raw pointer in the iterator through SetIteratorPointer.
    /// </summary>
    internal static unsafe std.z* AssignPointer(std.z* iterator, sbyte* _Ptr) {
        SetIteratorPointer((std.aq*)iterator, _Ptr);
        return iterator;
    }

    /// <summary>
    /// Converts a NUL-terminated UTF-16 string into the given code page in the holder's narrow
    /// buffer. A null source just stores a null pointer.
    /// </summary>
    internal static unsafe void ConvertWideToAnsi(ATL.am* conversion, char* psz, uint nConvertCodePage) {
        if (psz == null) {
            *(int*)conversion = 0;
        } else {
            int bufferLength;
            int length = lstrlenW(psz) + 1;
            // Allows 4 bytes per UTF-16 unit, terminator included. "hello" needs 6 × 4 = 24 bytes
            // and stays inline, while a 40-unit string needs 164 bytes and moves to the heap.
            bufferLength = length * 4;
            AllocateAnsiBuffer((sbyte**)conversion, bufferLength, (sbyte*)((nint)conversion + 4), 128);
            int failed;
            if (0 == WideCharToMultiByte(nConvertCodePage, 0u, psz, length, (sbyte*)*(int*)conversion, bufferLength, null, null)) {
                failed = 1;
            } else {
                failed = 0;
            }
            // Error 122 leads to a size query and one retry, the same pattern as
            // ConvertAnsiToWide.
            if (failed != 0 && GetLastError() == 122u) {
                bufferLength = WideCharToMultiByte(nConvertCodePage, 0u, psz, length, null, 0, null, null);
                AllocateAnsiBuffer((sbyte**)conversion, bufferLength, (sbyte*)((nint)conversion + 4), 128);
                if (0 == WideCharToMultiByte(nConvertCodePage, 0u, psz, length, (sbyte*)*(int*)conversion, bufferLength, null, null)) {
                    failed = 1;
                } else {
                    failed = 0;
                }
            }
            // A remaining failure is reported through ThrowLastWin32Error.
            if (failed != 0) {
                ThrowLastWin32Error();
            }
        }
    }

    /// <summary>
    /// Sets up fresh storage for _Capacity bytes. The three pointers are zeroed first, so the
    /// vector reads as empty on every path.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ReserveStorage(std.al* vector, uint _Capacity) {
        *(int*)((nint)vector + 4) = 0;
        *(int*)((nint)vector + 8) = 0;
        *(int*)((nint)vector + 12) = 0;
        bool reserved;
        // A zero capacity allocates nothing and returns false.
        if (_Capacity == 0u) {
            reserved = false;
        } else {
            // Storage is requested from yb only when GetAllocationSize allows at least _Capacity.
            // Begin and used-end then both point at the block, and the capacity end is block plus
            // _Capacity.
            if (GetAllocationSize(vector) >= _Capacity) {
                *(int*)((nint)vector + 4) = (int)yb((std.NativeHandle*)vector, _Capacity);
                *(int*)((nint)vector + 8) = *(int*)((nint)vector + 4);
                *(int*)((nint)vector + 12) = *(int*)((nint)vector + 4) + (int)_Capacity;
            } else {
                // When the requested size exceeds that limit, the method calls qf instead of
                // allocating.
                qf();
            }
            reserved = true;
        }
        return reserved;
    }

    /// <summary>
    /// Passes the range and the vector, as a NativeHandle, to qs.
    /// </summary>
    internal static unsafe void DeallocateRange(std.al* vector, sbyte* _First, sbyte* _Last) {
        qs(_First, _Last, (std.NativeHandle*)vector);
    }

    /// <summary>
    /// Fills _Count bytes through qw and returns the first byte past them. A pointer p with a count
    /// of 5 returns p + 5.
    /// </summary>
    internal static unsafe sbyte* UninitFillN(std.al* vector, sbyte* _Ptr, uint _Count, sbyte* _Val) {
        qw(_Ptr, _Count, _Val, (std.NativeHandle*)vector);
        sbyte* end = (sbyte*)((nint)_Ptr + (int)_Count);
        return end;
    }

    /// <summary>
    /// Stores the pointer, truncated to 32 bits, as the iterator's only field.
    /// </summary>
    internal static unsafe std.aq* SetIteratorPointer(std.aq* iterator, sbyte* _Ptr) {
        *(int*)iterator = (int)_Ptr;
        return iterator;
    }

    /// <summary>
    /// Returns capacity end minus begin, or 0 while begin is null.
    /// </summary>
    internal static unsafe uint GetCapacity(std.al* vector) {
        int capacity;
        if (*(int*)((nint)vector + 4) == 0) {
            capacity = 0;
        } else {
            capacity = *(int*)((nint)vector + 12) - *(int*)((nint)vector + 4);
        }
        uint result = (uint)capacity;
        return result;
    }

    /// <summary>
    /// Returns yf's value for this vector.
    /// </summary>
    internal static unsafe uint GetAllocationSize(std.al* vector) {
        uint size;
        size = yf((std.NativeHandle*)vector);
        return size;
    }

    /// <summary>
    /// Moves the iterator by _Off bytes, because the elements are single bytes. Negative offsets
    /// move it backwards.
    /// </summary>
    internal static unsafe std.z* AdvanceIterator(std.z* iterator, int _Off) {
        OffsetIterator((std.aq*)iterator, _Off);
        std.z* result = iterator;
        return result;
    }

    /// <summary>
    /// Negates IteratorEqual.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.aq* iterator, std.aq* _Right) {
        int notEqual;
        if (!IteratorEqual(iterator, _Right)) {
            notEqual = 1;
        } else {
            notEqual = 0;
        }
        bool result = notEqual != 0;
        return result;
    }

    /// <summary>
    /// Adds _Off to the stored address in place and returns the same iterator.
    /// </summary>
    internal static unsafe std.aq* OffsetIterator(std.aq* iterator, int _Off) {
        *(int*)iterator = *(int*)iterator + _Off;
        std.aq* result = iterator;
        return result;
    }

    /// <summary>
    /// Two iterators are equal exactly when their stored 32-bit addresses match.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.aq* iterator, std.aq* _Right) {
        int equal;
        if (*(int*)iterator == *(int*)_Right) {
            equal = 1;
        } else {
            equal = 0;
        }
        bool result = equal != 0;
        return result;
    }

    /// <summary>
    /// Frees pBuff only when it is not the inline buffer. The inline buffer belongs to the holder
    /// and must never reach free.
    /// </summary>
    internal static unsafe void FreeDynamicBuffer(char* pBuff, char* pszFixedBuffer, int nFixedBufferLength) {
        if ((nint)pBuff != (nint)pszFixedBuffer) {
            free((void*)pBuff);
        }
    }

    /// <summary>
    /// Frees pBuff only when it is not the inline buffer, like FreeDynamicBuffer.
    /// </summary>
    internal static unsafe void FreeDynamicBufferA(sbyte* pBuff, sbyte* pszFixedBuffer, int nFixedBufferLength) {
        if ((nint)pBuff != (nint)pszFixedBuffer) {
            free((void*)pBuff);
        }
    }

    /// <summary>
    /// Makes *ppBuff point at room for nLength UTF-16 units. It uses the inline buffer when nLength
    /// fits in nFixedBufferLength units and the heap otherwise, and moves between the two as
    /// needed.
    /// </summary>
    internal static unsafe void AllocateWideBuffer(char** ppBuff, int nLength, char* pszFixedBuffer, int nFixedBufferLength) {
        int hasBuffer;
        if (ppBuff != null) {
            hasBuffer = 1;
        } else {
            hasBuffer = 0;
        }
        // A null ppBuff, a negative length or a null inline buffer each pass the same HRESULT to
        // ob before any memory is touched.
        if (hasBuffer == 0) {
            ob(-2147024809);
        }
        int validLength;
        if (nLength >= 0) {
            validLength = 1;
        } else {
            validLength = 0;
        }
        if (validLength == 0) {
            ob(-2147024809);
        }
        int hasFixedBuffer;
        if (pszFixedBuffer != null) {
            hasFixedBuffer = 1;
        } else {
            hasFixedBuffer = 0;
        }
        if (hasFixedBuffer == 0) {
            ob(-2147024809);
        }
        // The pointer is currently on the heap, so its block is either resized or released.
        if (*ppBuff != pszFixedBuffer) {
            // A heap block that must still hold more than the inline capacity is resized in place
            // with _recalloc, scaled by 2 bytes per unit.
            if (nLength > nFixedBufferLength) {
                char* reallocated = (char*)_recalloc(*ppBuff, (uint)nLength, 2u);
                // If _recalloc fails it leaves the old block allocated, and an HRESULT goes to ob.
                if (reallocated == null) {
                    ob(-2147024882);
                }
                *ppBuff = reallocated;
            } else {
                // The text now fits inline, so the heap block is freed and the pointer moves back
                // to the inline buffer.
                free(*ppBuff);
                *ppBuff = pszFixedBuffer;
            }
        } else if (nLength > nFixedBufferLength) {
            *ppBuff = (char*)calloc((uint)nLength, 2u);
        } else {
            *ppBuff = pszFixedBuffer;
        }
        // Also covers a failed calloc on the switch from inline to heap. For example, 200 units
        // request calloc(200, 2), 400 bytes, and a null result reaches ob here.
        if (*ppBuff == null) {
            ob(-2147024882);
        }
    }

    /// <summary>
    /// Same four-way choice as AllocateWideBuffer, with 1-byte elements: stay inline, move to the
    /// heap with calloc, resize with _recalloc, or free and return inline.
    /// </summary>
    internal static unsafe void AllocateAnsiBuffer(sbyte** ppBuff, int nLength, sbyte* pszFixedBuffer, int nFixedBufferLength) {
        int hasBuffer;
        if (ppBuff != null) {
            hasBuffer = 1;
        } else {
            hasBuffer = 0;
        }
        if (hasBuffer == 0) {
            ob(-2147024809);
        }
        int validLength;
        if (nLength >= 0) {
            validLength = 1;
        } else {
            validLength = 0;
        }
        if (validLength == 0) {
            ob(-2147024809);
        }
        int hasFixedBuffer;
        if (pszFixedBuffer != null) {
            hasFixedBuffer = 1;
        } else {
            hasFixedBuffer = 0;
        }
        if (hasFixedBuffer == 0) {
            ob(-2147024809);
        }
        // Heap case: resize while larger than inline, otherwise free and fall back to the inline
        // buffer.
        if (*ppBuff != pszFixedBuffer) {
            if (nLength > nFixedBufferLength) {
                sbyte* reallocated = (sbyte*)_recalloc(*ppBuff, (uint)nLength, 1u);
                if (reallocated == null) {
                    ob(-2147024882);
                }
                *ppBuff = reallocated;
            } else {
                free(*ppBuff);
                *ppBuff = pszFixedBuffer;
            }
        } else if (nLength > nFixedBufferLength) {
            *ppBuff = (sbyte*)calloc((uint)nLength, 1u);
        } else {
            *ppBuff = pszFixedBuffer;
        }
        // A null pointer after any branch, such as a failed calloc, passes an HRESULT to ob.
        if (*ppBuff == null) {
            ob(-2147024882);
        }
    }

    /// <summary>
    /// Passes the range, the value pointer and the vector to rf and returns rf's pointer.
    /// </summary>
    internal static unsafe sbyte* FindRange(std.al* vector, sbyte* _First, sbyte* _Last, sbyte* _Ptr) {
        sbyte* result = rf(_First, _Last, _Ptr, (std.NativeHandle*)vector);
        return result;
    }

    /// <summary>
    /// Writes *_Val into each byte of the range through FillBytes.
    /// </summary>
    internal static unsafe void FillRangeValue(sbyte* _First, sbyte* _Last, sbyte* _Val) {
        FillBytes(_First, _Last, _Val);
    }

    /// <summary>
    /// Returns the tag pointer unchanged and ignores the iterator.
    /// </summary>
    internal static unsafe std.random_access_iterator_tag* GetIteratorTag(std.random_access_iterator_tag* tag, std.z* iterator) {
        std.random_access_iterator_tag* result = tag;
        return result;
    }

    /// <summary>
    /// Returns the tag pointer unchanged and ignores both pointers.
    /// </summary>
    internal static unsafe std.random_access_iterator_tag* GetIteratorTagPair(std.random_access_iterator_tag* tag, sbyte** first, sbyte** second) {
        std.random_access_iterator_tag* result = tag;
        return result;
    }

    /// <summary>
    /// Returns a default-initialised tag value.
    /// </summary>
    internal static unsafe std._Scalar_ptr_iterator_tag GetScalarIteratorTag(sbyte** first, sbyte** second) {
        std._Scalar_ptr_iterator_tag tag = default(std._Scalar_ptr_iterator_tag);
        return tag;
    }

    /// <summary>
    /// Copies the bytes of [_First, _Last) to _Dest and returns _Dest plus the count, the first
    /// byte past the copy.
    /// </summary>
    internal static unsafe sbyte* CopyToForward(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.random_access_iterator_tag iteratorCategory, std._Scalar_ptr_iterator_tag scalarTag, std._Range_checked_iterator_tag rangeTag) {
        int count = (int)((nint)_Last - (nint)_First);
        sbyte* result;
        sbyte* end = (sbyte*)((nint)_Dest + count);
        // An empty range copies nothing and returns _Dest. memmove_s handles source and
        // destination that overlap.
        if (count > 0) {
            memmove_s((void*)_Dest, (uint)count, (void*)_First, (uint)count);
        }
        result = end;
        return result;
    }

    /// <summary>
    /// The body is empty, so the range is left as it is.
    /// </summary>
    internal static unsafe void DestroyRange(sbyte* _First, sbyte* _Last, std.NativeHandle* _Al, std._Scalar_ptr_iterator_tag scalarTag) {
    }

    /// <summary>
    /// Writes *_Val into every byte from _First up to _Last. The loop stops on equality, so _Last
    /// must be reachable from _First by stepping forward.
    /// </summary>
    internal static unsafe void FillBytes(sbyte* _First, sbyte* _Last, sbyte* _Val) {
        while ((nint)_First != (nint)_Last) {
            *_First = *_Val;
            _First = (sbyte*)((nint)_First + 1);
        }
    }

    /// <summary>
    /// Returns a default-initialised tag value.
    /// </summary>
    internal static unsafe std._Undefined_move_tag GetMoveTag(sbyte** iterator) {
        std._Undefined_move_tag tag = default(std._Undefined_move_tag);
        return tag;
    }

    /// <summary>
    /// Fills _Count bytes through rn. The allocator and tags are not passed on.
    /// </summary>
    internal static unsafe void FillRangeCount(sbyte* _First, uint _Count, sbyte* _Val, std.NativeHandle* allocator, std._Scalar_ptr_iterator_tag scalarTag, std._Range_checked_iterator_tag rangeTag) {
        rn(_First, _Count, _Val);
    }

    /// <summary>
    /// Passes the range, the destination and the allocator to rp and returns its pointer.
    /// </summary>
    internal static unsafe sbyte* MoveRange(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.NativeHandle* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag) {
        sbyte* result = rp(_First, _Last, _Dest, _Al);
        return result;
    }

    /// <summary>
    /// Treats _Dest as the end of the destination and copies the range so that it finishes there.
    /// It returns the new start.
    /// </summary>
    internal static unsafe sbyte* CopyToBackward(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.random_access_iterator_tag iteratorCategory, std._Scalar_ptr_iterator_tag scalarTag, std._Range_checked_iterator_tag rangeTag) {
        int count = (int)((nint)_Last - (nint)_First);
        // For first = 100, last = 110 and dest = 200, start becomes 190 and the ten bytes land at
        // 190..199.
        sbyte* start = (sbyte*)((nint)_Dest - count);
        if (count > 0) {
            memmove_s((void*)start, (uint)count, (void*)_First, (uint)count);
        }
        sbyte* result = start;
        return result;
    }

    internal static unsafe std.random_access_iterator_tag* GetRandomAccessTag(std.random_access_iterator_tag* tag, sbyte** iterator) {
        std.random_access_iterator_tag* result = tag;
        return result;
    }

    /// <summary>
    /// Forward copy like CopyToForward, but the count is held as an unsigned value.
    /// </summary>
    internal static unsafe sbyte* CopyToForwardUnsigned(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.NativeHandle* allocator, std._Scalar_ptr_iterator_tag scalarTag, std._Range_checked_iterator_tag rangeTag) {
        uint count = (uint)(int)((nint)_Last - (nint)_First);
        sbyte* result;
        sbyte* end = (sbyte*)((nint)_Dest + (int)count);
        if (count > 0u) {
            memmove_s((void*)_Dest, count, (void*)_First, count);
        }
        result = end;
        return result;
    }

    /// <summary>
    /// Writes *_Val into _Count consecutive bytes starting at _First. A count of 0 writes nothing.
    /// </summary>
    internal static unsafe void FillCount(sbyte* _First, uint _Count, sbyte* _Val, std._Range_checked_iterator_tag rangeTag) {
        while (0u < _Count) {
            *_First = *_Val;
            _Count = _Count - 1u;
            _First = (sbyte*)((nint)_First + 1);
        }
    }

    /// <summary>
    /// Returns the address stored in the iterator.
    /// </summary>
    internal static unsafe sbyte* GetRawPointer(std.z* iterator) {
        sbyte* pointer;
        pointer = ReadPointer((std.aq*)iterator);
        return pointer;
    }

    /// <summary>
    /// Moves the iterator forward by one byte and returns it.
    /// </summary>
    internal static unsafe std.z* AdvancePointer(std.z* iterator) {
        IncrementIterator((std.aq*)iterator);
        std.z* result = iterator;
        return result;
    }

    internal static unsafe sbyte* ReadPointer(std.aq* iterator) {
        sbyte* pointer = (sbyte*)*(int*)iterator;
        return pointer;
    }

    internal static unsafe std.aq* IncrementIterator(std.aq* iterator) {
        *(int*)iterator = *(int*)iterator + 1;
        std.aq* result = iterator;
        return result;
    }

    /// <summary>
    /// Returns the signed byte distance between the iterators, not a -1/0/1 ordering. An iterator
    /// at 0x1010 and _Right at 0x1000 give 16.
    /// </summary>
    internal static unsafe int CompareIterators(std.z* iterator, std.aq* _Right) {
        int difference;
        difference = DifferenceIterators((std.aq*)iterator, _Right);
        return difference;
    }

    internal static unsafe int DifferenceIterators(std.aq* iterator, std.aq* _Right) {
        int difference = *(int*)iterator - *(int*)_Right;
        return difference;
    }

    /// <summary>
    /// Returns the fixed value 24. GetLargeEntrySizeAlt returns the same value.
    /// </summary>
    internal static uint GetLargeEntrySize() {
        uint size = 24u;
        return size;
    }

    /// <summary>
    /// Returns the fixed value 12. GetSmallEntrySizeAlt returns the same value.
    /// </summary>
    internal static uint GetSmallEntrySize() {
        uint size = 12u;
        return size;
    }

    internal static uint GetSmallEntrySizeAlt() {
        uint size = 12u;
        return size;
    }

    internal static uint GetLargeEntrySizeAlt() {
        uint size = 24u;
        return size;
    }

    /// <summary>
    /// Overwrites every one of dataLen bytes with the value 120. A length of 0 leaves the buffer
    /// untouched.
    /// </summary>
    internal static unsafe void FillObscuringBytes(byte* data, uint dataLen) {
        for (uint index = 0u; index < dataLen; index = index + 1u) {
            *(sbyte*)((nint)data + (int)index) = 120;
        }
    }

    /// <summary>
    /// Overwrites the password bytes and then disposes of the MemBuff, including the object itself.
    /// The caller must not use the password pointer after this call.
    /// </summary>
    internal static unsafe void ObscurePassword(Obscurity.CObscurity* obscurity, PhoenixSecurity.MemBuff* password) {
        // The bytes must be overwritten before disposal, because DisposeMemBuff releases the data
        // pointer and zeroes the field that locates it.
        FillObscuringBytes((byte*)GetMemBuffData(password), GetMemBuffSize(password));
        PhoenixSecurity.MemBuff* buffer = password;
        if (buffer != null) {
            DisposeMemBuff(buffer, 1u);
        }
    }

    /// <summary>
    /// Releases the buffer's data. When flag bit 1 is set it also deletes the MemBuff object
    /// itself. With flags 0 the object survives, empty and reusable.
    /// </summary>
    internal static unsafe void* DisposeMemBuff(PhoenixSecurity.MemBuff* buffer, uint flags) {
        ClearMemBuff(buffer);
        if ((flags & 1u) != 0u) {
            delete((void*)buffer);
        }
        // Returns the pointer it was given even after delete, so the result is only good for
        // comparison, never for dereferencing.
        void* result = (void*)buffer;
        return result;
    }

    /// <summary>
    /// Splits dataLen bytes into count (pointer, length) pairs, 8 bytes per pair with the pointer
    /// at +0 and the length at +4. count must be nonzero, because it divides dataLen.
    /// </summary>
    internal static unsafe Obscurity.CObscurity.LenVal_t* SplitIntoLenVals(byte* data, uint dataLen, uint count) {
        Obscurity.CObscurity.LenVal_t* entries;
        uint offset, lastLength, chunkLength;
        uint allocationSize;
        // 536870911 is the largest count whose 8-byte pairs fit in 32 bits, since 536870911 × 8 =
        // 4294967288. Larger counts request uint.MaxValue instead of a wrapped size.
        if (count <= 536870911u) {
            allocationSize = count * 8u;
        } else {
            allocationSize = uint.MaxValue;
        }
        entries = (Obscurity.CObscurity.LenVal_t*)yl(allocationSize);
        // Every pair except the last gets dataLen / count bytes.
        chunkLength = dataLen / count;
        lastLength = 0u;
        // The last pair's length is dataLen % count when that is nonzero, and the normal chunk
        // otherwise. For 9 bytes in 3 parts, the pairs are (data, 3), (data+3, 3) and (data+6, 3).
        if (dataLen % count > 0u) {
            lastLength = dataLen % count;
        } else {
            lastLength = chunkLength;
        }
        offset = 0u;
        for (uint index = 0u; index < count; index = index + 1u) {
            *(int*)((nint)entries + (int)(index * 8u)) = (int)((nint)data + (int)offset);
            offset = offset + chunkLength;
            // The last index takes lastLength. Offsets always advance by chunkLength, so pairs are
            // contiguous from data.
            if (count - 1u == index) {
                *(int*)((nint)entries + (int)(index * 8u) + 4) = (int)lastLength;
            } else {
                *(int*)((nint)entries + (int)(index * 8u) + 4) = (int)chunkLength;
            }
        }
        Obscurity.CObscurity.LenVal_t* result = entries;
        return result;
    }

    /// <summary>
    /// Reorders the bytes so that even-indexed input fills the output from the front and
    /// odd-indexed input fills it from the back. The length is unchanged.
    /// </summary>
    internal static unsafe byte* ShuffleBytesForward(byte* data, uint dataLen, uint* obscuredDataLen) {
        byte* shuffled = (byte*)yl(dataLen);
        for (uint index = 0u; index < dataLen; index = index + 1u) {
            uint parity = index % 2u;
            // With dataLen 5, "ABCDE" becomes "ACEDB": A→0, B→4, C→1, D→3, E→2. Even index i goes
            // to i/2, and odd index i goes to dataLen - i/2 - 1.
            if (0u == parity) {
                *(byte*)((nint)shuffled + (int)(index / 2u)) = *(byte*)((nint)data + (int)index);
            } else {
                *(byte*)((nint)shuffled + (int)(dataLen - index / 2u - 1u)) = *(byte*)((nint)data + (int)index);
            }
        }
        *(int*)obscuredDataLen = (int)dataLen;
        byte* result = shuffled;
        return result;
    }

    /// <summary>
    /// Exact inverse of ShuffleBytesForward. Each output position reads the slot that the forward
    /// pass wrote it to, so "ACEDB" comes back as "ABCDE".
    /// </summary>
    internal static unsafe byte* UnshuffleBytesForward(byte* obscuredData, uint obscuredDataLen, uint* dataLen) {
        byte* restored = (byte*)yl(obscuredDataLen);
        for (uint index = 0u; index < obscuredDataLen; index = index + 1u) {
            uint parity = index % 2u;
            if (0u == parity) {
                *(byte*)((nint)restored + (int)index) = *(byte*)((nint)obscuredData + (int)(index / 2u));
            } else {
                *(byte*)((nint)restored + (int)index) = *(byte*)((nint)obscuredData + (int)(obscuredDataLen - index / 2u - 1u));
            }
        }
        *(int*)dataLen = (int)obscuredDataLen;
        byte* result = restored;
        return result;
    }

    /// <summary>
    /// XORs each byte with te(index) into a new block of the same length. XorDeobscureBytes applies
    /// the same per-index XOR, so the pair restores the input provided te returns the same value
    /// for the same index.
    /// </summary>
    internal static unsafe byte* XorObscureBytes(byte* data, uint dataLen, uint* obscuredDataLen) {
        byte* obscured = (byte*)yl(dataLen);
        for (uint index = 0u; index < dataLen; index = index + 1u) {
            *(sbyte*)((nint)obscured + (int)index) = (sbyte)(*(byte*)((nint)data + (int)index) ^ te(index));
        }
        *(int*)obscuredDataLen = (int)dataLen;
        byte* result = obscured;
        return result;
    }

    /// <summary>
    /// Applies the same per-index XOR as XorObscureBytes, because XOR with an unchanged value
    /// undoes itself.
    /// </summary>
    internal static unsafe byte* XorDeobscureBytes(byte* obscuredData, uint obscuredDataLen, uint* dataLen) {
        byte* restored = (byte*)yl(obscuredDataLen);
        for (uint index = 0u; index < obscuredDataLen; index = index + 1u) {
            *(sbyte*)((nint)restored + (int)index) = (sbyte)(*(byte*)((nint)obscuredData + (int)index) ^ te(index));
        }
        *(int*)dataLen = (int)obscuredDataLen;
        byte* result = restored;
        return result;
    }

    /// <summary>
    /// Expands the input: the groups of four input bytes produce 3, 2, 1 and 2 output bytes in
    /// turn, so each complete group becomes 8 output bytes. Every original byte is written
    /// unchanged at the start of its slice.
    /// </summary>
    internal static unsafe byte* ObscureBytesWithKey(byte* data, uint dataLen, uint* obscuredDataLen) {
        uint outputIndex, inputIndex;
        // Output never exceeds 2 × dataLen plus the slack of a partial group: 1 input byte gives 3
        // output bytes, within 2 + 4.
        byte* obscured = (byte*)yl(dataLen * 2u + 4u);
        outputIndex = 0u;
        // obscuredDataLen receives the final outputIndex, 8 per full group of four plus 3, 5 or 6
        // for a trailing partial group.
        for (inputIndex = 0u; inputIndex < dataLen; inputIndex = inputIndex + 1u) {
            // Both positions are truncated to 8 bits and captured before this step's writes, so
            // every derived byte of one input byte uses the index of its first output byte.
            byte outputPosition = (byte)(outputIndex & 255u);
            byte inputPosition = (byte)(inputIndex & 255u);
            // Within each 8-byte output group, the original bytes sit at offsets 0, 3, 5 and 6,
            // which are the offsets DeobscureBytesWithKey keeps. Offsets 1, 2, 4 and 7 hold
            // derived bytes.
            uint phase = inputIndex % 4u;
            // For input 0x41 at input 0, output 0, all three bytes come out as 0x41, because both
            // positions and their product are 0.
            if (0u == phase) {
                *(byte*)((nint)obscured + (int)outputIndex) = *(byte*)((nint)data + (int)inputIndex);
                outputIndex = outputIndex + 1u;
                *(sbyte*)((nint)obscured + (int)outputIndex) = (sbyte)(*(byte*)((nint)data + (int)inputIndex) ^ inputPosition ^ outputPosition);
                outputIndex = outputIndex + 1u;
                *(sbyte*)((nint)obscured + (int)outputIndex) = (sbyte)(*(byte*)((nint)data + (int)inputIndex) ^ inputPosition ^ outputPosition ^ inputPosition * outputPosition & 255);
                outputIndex = outputIndex + 1u;
            } else if (1u == phase) {
                *(byte*)((nint)obscured + (int)outputIndex) = *(byte*)((nint)data + (int)inputIndex);
                // For input index 1 at output index 3, the derived byte is data ^ 1 ^ (1 × 3) =
                // data ^ 2. In C#, & binds tighter than ^, so only the product is masked.
                outputIndex = outputIndex + 1u;
                *(sbyte*)((nint)obscured + (int)outputIndex) = (sbyte)(*(byte*)((nint)data + (int)inputIndex) ^ inputPosition ^ inputPosition * outputPosition & 255);
                outputIndex = outputIndex + 1u;
            } else if (2u == phase) {
                *(byte*)((nint)obscured + (int)outputIndex) = *(byte*)((nint)data + (int)inputIndex);
                outputIndex = outputIndex + 1u;
            } else if (3u == phase) {
                *(byte*)((nint)obscured + (int)outputIndex) = *(byte*)((nint)data + (int)inputIndex);
                outputIndex = outputIndex + 1u;
                *(sbyte*)((nint)obscured + (int)outputIndex) = (sbyte)(*(byte*)((nint)data + (int)inputIndex) ^ outputPosition ^ inputPosition * outputPosition & 255);
                outputIndex = outputIndex + 1u;
            }
        }
        *(int*)obscuredDataLen = (int)outputIndex;
        byte* result = obscured;
        return result;
    }

    /// <summary>
    /// Keeps the bytes at offsets 0, 3, 5 and 6 of every 8-byte group and drops the derived bytes
    /// without checking them.
    /// </summary>
    internal static unsafe byte* DeobscureBytesWithKey(byte* obscuredData, uint obscuredDataLen, uint* dataLen) {
        uint outputIndex, inputIndex;
        // Restored data is at most half the obscured length plus partial-group slack. Obscured
        // lengths of 8, 3, 5 and 6 restore 4, 1, 2 and 3 bytes.
        byte* restored = (byte*)yl(obscuredDataLen / 2u + 4u);
        outputIndex = 0u;
        for (inputIndex = 0u; inputIndex < obscuredDataLen; inputIndex = inputIndex + 1u) {
            // The phase is taken modulo 8, so it matches one input group of four in
            // ObscureBytesWithKey.
            uint phase = inputIndex % 8u;
            if (0u == phase) {
                *(byte*)((nint)restored + (int)outputIndex) = *(byte*)((nint)obscuredData + (int)inputIndex);
                outputIndex = outputIndex + 1u;
            } else if (3u == phase) {
                *(byte*)((nint)restored + (int)outputIndex) = *(byte*)((nint)obscuredData + (int)inputIndex);
                outputIndex = outputIndex + 1u;
            } else if (5u == phase) {
                *(byte*)((nint)restored + (int)outputIndex) = *(byte*)((nint)obscuredData + (int)inputIndex);
                outputIndex = outputIndex + 1u;
            } else if (6u == phase) {
                *(byte*)((nint)restored + (int)outputIndex) = *(byte*)((nint)obscuredData + (int)inputIndex);
                outputIndex = outputIndex + 1u;
            }
        }
        *(int*)dataLen = (int)outputIndex;
        byte* result = restored;
        return result;
    }

    /// <summary>
    /// Reports whether the byte at offset 4 of the sentry is nonzero.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsSentryOk(std.ah.sentry* sentry) {
        bool ok = *(byte*)((nint)sentry + 4) != 0;
        return ok;
    }

    /// <summary>
    /// Passes the std.ab member at offset 16 of the exception to xs and returns the narrow string
    /// pointer it gets back.
    /// </summary>
    internal static unsafe sbyte* GetExceptionMessage(PhoenixSecurity.SecurityException* exception) {
        sbyte* message;
        message = xs((std.ab*)((nint)exception + 16));
        return message;
    }

    /// <summary>
    /// Passes the exception to tw as its SecurityException base, so the derived type must begin
    /// with that layout. The other Throw wrappers below follow the same pattern.
    /// </summary>
    internal static unsafe void ThrowInsufficientMemory(PhoenixSecurity.InsufficientMemory* exception) {
        tw((PhoenixSecurity.SecurityException*)exception);
    }

    /// <summary>
    /// Sets an empty buffer: null data pointer at offset 0 and zero size at offset 4.
    /// </summary>
    internal static unsafe PhoenixSecurity.MemBuff* InitMemBuff(PhoenixSecurity.MemBuff* buffer) {
        *(int*)buffer = 0;
        *(int*)((nint)buffer + 4) = 0;
        return buffer;
    }

    /// <summary>
    /// Starts empty and calls uh only when both unitSize and unitNum are nonzero, so a zero in
    /// either argument leaves an empty buffer.
    /// </summary>
    internal static unsafe PhoenixSecurity.MemBuff* InitMemBuffSized(PhoenixSecurity.MemBuff* buffer, uint unitSize, uint unitNum) {
        *(int*)buffer = 0;
        *(int*)((nint)buffer + 4) = 0;
        if (unitSize != 0u && unitNum != 0u) {
            uh(buffer, unitSize, unitNum);
        }
        return buffer;
    }

    /// <summary>
    /// Releases the data through FreeMemBuff. The object itself is not deleted.
    /// </summary>
    internal static unsafe void ClearMemBuff(PhoenixSecurity.MemBuff* buffer) {
        FreeMemBuff(buffer);
    }

    /// <summary>
    /// Zeroes the pointer and size so that uf runs on an empty buffer rather than on uninitialised
    /// fields.
    /// </summary>
    internal static unsafe PhoenixSecurity.MemBuff* InitMemBuffFromBuff(PhoenixSecurity.MemBuff* buffer, PhoenixSecurity.MemBuff* wrkBuff) {
        *(int*)buffer = 0;
        *(int*)((nint)buffer + 4) = 0;
        uf(buffer, wrkBuff);
        return buffer;
    }

    /// <summary>
    /// Starts empty, then passes the data and its size to ug.
    /// </summary>
    internal static unsafe PhoenixSecurity.MemBuff* InitMemBuffFromData(PhoenixSecurity.MemBuff* buffer, void* data, uint size) {
        *(int*)buffer = 0;
        *(int*)((nint)buffer + 4) = 0;
        ug(buffer, data, size);
        return buffer;
    }

    internal static unsafe PhoenixSecurity.MemBuff* InitMemBuffFromString(PhoenixSecurity.MemBuff* buffer, sbyte* chrStr) {
        *(int*)buffer = 0;
        *(int*)((nint)buffer + 4) = 0;
        uint size;
        // The size includes the NUL, so "abc" gives 4 and the terminator is stored too. chrStr
        // must be non-null for strlen.
        size = strlen(chrStr) + 1u;
        ug(buffer, (void*)chrStr, size);
        return buffer;
    }

    /// <summary>
    /// When the source is the same object, uf is skipped and the buffer is left as it is.
    /// </summary>
    internal static unsafe PhoenixSecurity.MemBuff* AssignMemBuff(PhoenixSecurity.MemBuff* buffer, PhoenixSecurity.MemBuff* wrkBuff) {
        if ((nint)wrkBuff != (nint)buffer) {
            uf(buffer, wrkBuff);
        }
        PhoenixSecurity.MemBuff* result = buffer;
        return result;
    }

    /// <summary>
    /// Passes the string and its length plus the NUL to ug, without clearing the buffer first.
    /// </summary>
    internal static unsafe PhoenixSecurity.MemBuff* AssignMemBuffString(PhoenixSecurity.MemBuff* buffer, sbyte* chrStr) {
        uint size;
        size = strlen(chrStr) + 1u;
        ug(buffer, (void*)chrStr, size);
        PhoenixSecurity.MemBuff* result = buffer;
        return result;
    }

    /// <summary>
    /// Releases the data through yk and then zeroes both fields. A second call sees a null pointer
    /// and does nothing. The bytes are not overwritten first; ObscurePassword does that before
    /// disposing.
    /// </summary>
    internal static unsafe void FreeMemBuff(PhoenixSecurity.MemBuff* buffer) {
        if (*(int*)buffer != 0) {
            yk((void*)*(int*)buffer);
            *(int*)((nint)buffer + 4) = 0;
            *(int*)buffer = 0;
        }
    }

    /// <summary>
    /// Returns the data pointer at offset 0. GetMemBuffData reads the same field.
    /// </summary>
    internal static unsafe void* GetMemBuffPointer(PhoenixSecurity.MemBuff* buffer) {
        void* data = (void*)*(int*)buffer;
        return data;
    }

    internal static unsafe void* GetMemBuffData(PhoenixSecurity.MemBuff* buffer) {
        void* data = (void*)*(int*)buffer;
        return data;
    }

    /// <summary>
    /// Returns the byte size stored at offset 4.
    /// </summary>
    internal static unsafe uint GetMemBuffSize(PhoenixSecurity.MemBuff* buffer) {
        uint size = (uint)(*(int*)((nint)buffer + 4));
        return size;
    }

    internal static unsafe void ThrowNoInputData(PhoenixSecurity.NoInputData* exception) {
        tw((PhoenixSecurity.SecurityException*)exception);
    }

    internal static unsafe void ThrowUnproperInput(PhoenixSecurity.UnproperInputData* exception) {
        tw((PhoenixSecurity.SecurityException*)exception);
    }

    internal static unsafe void ThrowInternalInconsistency(PhoenixSecurity.InternalInconsistency* exception) {
        tw((PhoenixSecurity.SecurityException*)exception);
    }

    /// <summary>
    /// Fills pwdBuff with the passphrase bytes that the cipher holds in its MemBuff at offset 8,
    /// each XORed with 163. Running the XOR again restores the original.
    /// </summary>
    internal static unsafe PhoenixSecurity.Result ObscureCipherPassword(PhoenixSecurity.Cipher* cipher, PhoenixSecurity.MemBuff* pwdBuff) {
        byte* source, target;
        uint length;
        PhoenixSecurity.Result result;
        PhoenixSecurity.Result status = PhoenixSecurity.Result.OK;
        length = GetMemBuffSize((PhoenixSecurity.MemBuff*)((nint)cipher + 8));
        target = null;
        source = null;
        // An empty stored passphrase returns InsufficientPassPhraseLength and leaves pwdBuff
        // untouched.
        if (length == 0u) {
            result = PhoenixSecurity.Result.InsufficientPassPhraseLength;
        } else {
            uu(cipher, pwdBuff);
            // uh is given the stored length with a unit count of 1, and the loop then writes
            // exactly that many bytes through the data pointer read afterwards.
            uh(pwdBuff, length, 1u);
            target = (byte*)GetMemBuffData(pwdBuff);
            source = (byte*)GetMemBuffPointer((PhoenixSecurity.MemBuff*)((nint)cipher + 8));
            // Each byte is XORed with 163 (0xA3), so 0x41 becomes 0xE2 and 0xE2 returns to 0x41.
            for (uint index = 0u; index < length; index = index + 1u) {
                *(sbyte*)target = (sbyte)(*source ^ 163);
                target = (byte*)((nint)target + 1);
                source = (byte*)((nint)source + 1);
            }
            result = status;
        }
        return result;
    }

    internal static unsafe void ThrowWin32Context(PhoenixSecurity.Win32GetCryptographicContext* exception) {
        tw((PhoenixSecurity.SecurityException*)exception);
    }

    internal static unsafe void ThrowRandomSeedGeneration(PhoenixSecurity.RandomSeedGeneration* exception) {
        tw((PhoenixSecurity.SecurityException*)exception);
    }

    internal static unsafe void ThrowPRNGInitialisation(PhoenixSecurity.PRNGInitialisation* exception) {
        tw((PhoenixSecurity.SecurityException*)exception);
    }

    internal static unsafe void ThrowPRNGUninitialised(PhoenixSecurity.PRNGUninitialised* exception) {
        tw((PhoenixSecurity.SecurityException*)exception);
    }

    /// <summary>
    /// Calls RAND_cleanup.
    /// </summary>
    internal static unsafe void CleanupPRNG(PhoenixSecurity.InitPRNG* prng) {
        RAND_cleanup();
    }

    /// <summary>
    /// Sizes rndState for 1024 bytes through uh and fills those bytes from RAND_bytes. Only a zero
    /// return from RAND_bytes changes the result to PRNGRunAway.
    /// </summary>
    internal static unsafe PhoenixSecurity.Result InitializePRNG(PhoenixSecurity.InitPRNG* prng, PhoenixSecurity.MemBuff* rndState) {
        int size;
        byte* state;
        PhoenixSecurity.Result status = PhoenixSecurity.Result.OK;
        state = null;
        size = 1024;
        uh(rndState, (uint)size, 1u);
        state = (byte*)GetMemBuffData(rndState);
        if (RAND_bytes(state, size) == 0) {
            status = PhoenixSecurity.Result.PRNGRunAway;
        }
        PhoenixSecurity.Result result = status;
        return result;
    }

    /// <summary>
    /// True when RAND_status reports enough seed material.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsPRNGReady(PhoenixSecurity.InitPRNG* prng) {
        int ready;
        if (RAND_status() != 0) {
            ready = 1;
        } else {
            ready = 0;
        }
        bool result = ready != 0;
        return result;
    }

    /// <summary>
    /// True when RAND_bytes reports success. buffLen is passed as an int, so lengths above
    /// int.MaxValue arrive as negative values.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool FillRandomBytes(PhoenixSecurity.InitPRNG* prng, void* buff, uint buffLen) {
        int filled;
        if (RAND_bytes((byte*)buff, (int)buffLen) != 0) {
            filled = 1;
        } else {
            filled = 0;
        }
        bool result = filled != 0;
        return result;
    }

    /// <summary>
    /// Returns true when the dllmain reason was never set (uint.MaxValue), when the vcclrit reason
    /// was set, or when the dllmain reason is neither 0 nor 1. Only a dllmain reason of 0 or 1 with
    /// the vcclrit reason unset gives false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ShouldSkipNativeExit() {
        int dllMainCalled;
        if (__native_dllmain_reason == uint.MaxValue) {
            dllMainCalled = 0;
        } else {
            dllMainCalled = 1;
        }
        if (dllMainCalled == 0) {
            return true;
        }
        int vcclritCalled;
        if (__native_vcclrit_reason == uint.MaxValue) {
            vcclritCalled = 0;
        } else {
            vcclritCalled = 1;
        }
        if (vcclritCalled != 0) {
            return true;
        }
        int skip;
        if (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u) {
            skip = 1;
        } else {
            skip = 0;
        }
        return skip != 0;
    }

    /// <summary>
    /// Calls GC.KeepAlive on a boxed int.MaxValue and returns 0.
    /// </summary>
    internal static unsafe int KeepCookieAlive(void* cookie) {
        GC.KeepAlive((object)int.MaxValue);
        return 0;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true when vx() holds and mt is false, or when
    /// vy() holds, mv is false and the startup state is uninitialized.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsNativeExitRequired() {
        int required;
        if (vx() && !mt || vy() && !mv && __native_startup_state == __enative_startup_state.__uninitialized) {
            required = 1;
        } else {
            required = 0;
        }
        return required != 0;
    }

    /// <summary>
    /// Clears the gate, after which OnAppDomainUnload returns without acting.
    /// </summary>
    internal static void ResetUnloadFlag() {
        exitCallbackEnabled = 0;
    }

    /// <summary>
    /// Clears exitSignalled so that a later unload notification can run the exit callback again.
    /// </summary>
    internal static void ResetExitFlag() {
        exitSignalled = 0;
    }

    internal static void ResetRegisteredFlag() {
        isRegistered = false;
    }

    internal static void ResetRegistrationState() {
        registrationState = StartupSupport.Progress.State.NotStarted;
    }

    internal static void ResetUnloadState() {
        unloadState = StartupSupport.Progress.State.NotStarted;
    }

    internal static void ResetDomainState() {
        domainState = StartupSupport.Progress.State.NotStarted;
    }

    internal static void ResetLoadState() {
        loadState = StartupSupport.Progress.State.NotStarted;
    }

    /// <summary>
    /// The failure text is stored before wa runs. If an exception then reaches LoadNativeModule,
    /// its catch reads this text back from the handle and passes it to zk.
    /// </summary>
    internal static unsafe void OnInitDefaultAppDomainFailed(StartupSupport.LanguageSupport* support) {
        SetGCHandleTarget((GCHandleHolder*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        wa();
    }

    /// <summary>
    /// Stores its failure text before passing zn a handler bound to OnAppDomainUnload, following
    /// the same message-first pattern.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void OnRegisterUnloadEventsFailed(StartupSupport.LanguageSupport* support) {
        SetGCHandleTarget((GCHandleHolder*)support, "The C++ module failed to load during registration for the unload events.\n");
        zn(new EventHandler(OnAppDomainUnload));
    }

    internal static void ExecuteAppExitCallback() {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback and clears mt. Only while mz is set does it call _cexit, reset the
    /// startup state to uninitialized and clear mz, in that order. It always clears mv and returns
    /// 0.
    /// </summary>
    internal static unsafe int OnNativeExit(void* cookie) {
        _exit_callback();
        mt = false;
        if (mz) {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            mz = false;
        }
        mv = false;
        return 0;
    }

    /// <summary>
    /// The constrained-execution attributes let this handler be prepared ahead of time, so it can
    /// run in a reliability region.
    /// </summary>
    [PrePrepareMethod, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnAppDomainUnload(object source, EventArgs arguments) {
        // Interlocked.Exchange returns the old value, so exactly one caller sees 0 and continues,
        // however many unload notifications race.
        if (exitCallbackEnabled != 0 && Interlocked.Exchange(ref exitSignalled, 1) == 0) {
            // Whether this is the last user is decided before the callback runs. With mw at 2, the
            // decrement leaves 1, so wr is skipped.
            bool lastUser = Interlocked.Decrement(ref mw) == 0;
            _app_exit_callback();
            if (lastUser) {
                wr();
            }
        }
    }

    /// <summary>
    /// Undoes LoadNativeModule's user count after a failed load and runs the app exit callback.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void OnFailureCleanup(StartupSupport.LanguageSupport* support, Exception innerException) {
        try {
            // Same decrement-then-callback order as OnAppDomainUnload, so wr runs only when the
            // count reaches 0.
            bool lastUser = Interlocked.Decrement(ref mw) == 0;
            ExecuteAppExitCallback();
            if (lastUser) {
                wr();
            }
        } catch (Exception exception) {
            // A cleanup exception is passed to zm together with the original failure. The bare
            // catch below covers exceptions that are not System.Exception and passes null in their
            // place.
            zm(innerException, exception);
        } catch {
            zm(innerException, null);
        }
    }

    /// <summary>
    /// Counts this module as a user, then calls wo. Any failure undoes the count and is reported
    /// with the text last stored in the support handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void LoadNativeModule(StartupSupport.LanguageSupport* support) {
        bool counted = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            // Stores the generic failure text first, so a failure before any more specific text is
            // stored still has a message.
            SetGCHandleTarget((GCHandleHolder*)support, "The C++ module failed to load.\n");
            // The increment and the counted flag sit in the finally of an empty try inside a
            // constrained region, so a thread abort cannot separate the two.
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
            } finally {
                Interlocked.Increment(ref mw);
                counted = true;
            }
            wo(support);
        } catch (Exception exception) {
            // OnFailureCleanup decrements mw, so it runs only when the increment actually
            // happened.
            if (counted) {
                OnFailureCleanup(support, exception);
            }
            zk(GetGCHandleTarget((GCHandleHolder*)support), exception);
        } catch {
            if (counted) {
                OnFailureCleanup(support, null);
            }
            // Exceptions that are not System.Exception get the same cleanup and report, with null
            // in place of the exception.
            zk(GetGCHandleTarget((GCHandleHolder*)support), (Exception)null);
        }
    }

    /// <summary>
    /// Allocates the GC handle that fills the first 4 bytes of the support object and returns the
    /// same pointer.
    /// </summary>
    internal static unsafe StartupSupport.LanguageSupport* AllocateLanguageSupport(StartupSupport.LanguageSupport* support) {
        AllocateGCHandleHolder((GCHandleHolder*)support);
        return support;
    }

    /// <summary>
    /// Frees the handle in the support object's first field.
    /// </summary>
    internal static unsafe void FreeLanguageSupport(StartupSupport.LanguageSupport* support) {
        FreeGCHandleHolder((GCHandleHolder*)support);
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target and stores it in the holder's first 4 bytes.
    /// SetGCHandleTarget and GetGCHandleTarget need this allocation first.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe GCHandleHolder* AllocateGCHandleHolder(GCHandleHolder* holder) {
        IntPtr handle;
        handle = (IntPtr)GCHandle.Alloc((object)null);
        *(int*)holder = (int)handle;
        return holder;
    }

    /// <summary>
    /// Frees the handle and zeroes the field. A second call would convert a zero IntPtr to
    /// GCHandle, which throws InvalidOperationException, so each holder is freed once.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeGCHandleHolder(GCHandleHolder* holder) {
        IntPtr pointer = new IntPtr(*(int*)holder);
        GCHandle handle = (GCHandle)pointer;
        handle.Free();
        *(int*)holder = 0;
    }

    /// <summary>
    /// Replaces the handle's target with the message string. The handle keeps the string alive
    /// until the target is replaced or the handle is freed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe GCHandleHolder* SetGCHandleTarget(GCHandleHolder* holder, string message) {
        IntPtr pointer = new IntPtr(*(int*)holder);
        GCHandle handle = (GCHandle)pointer;
        handle.Target = (object)message;
        return holder;
    }

    /// <summary>
    /// Returns the current target as a string. The result is null while no message has been stored.
    /// </summary>
    internal static unsafe string GetGCHandleTarget(GCHandleHolder* holder) {
        IntPtr pointer = new IntPtr(*(int*)holder);
        GCHandle handle = (GCHandle)pointer;
        return (string)handle.Target;
    }

    /// <summary>
    /// Passes the address of xf to _atexit_m_appdomain.
    /// </summary>
    internal static unsafe void RegisterAppExitHandler() {
        _atexit_m_appdomain((delegate*<void>)(&xf));
    }

    /// <summary>
    /// Calls xc only when xd reports false, then returns xd's value again, so the result reflects
    /// the state after the attempted setup.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool EnsureExitListReady() {
        if (!xd()) {
            xc();
        }
        return xd();
    }

    /// <summary>
    /// Sets up the process exit list when EnsureExitListReady succeeds and returns 1. Otherwise it
    /// returns 0 and allocates nothing.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        bool ready = true;
        int result = 0;
        if (EnsureExitListReady() == ready) {
            // 128 bytes hold 32 entries of 4 bytes each, which is why nf is set to 32.
            // Marshal.AllocHGlobal throws OutOfMemoryException rather than returning zero.
            IntPtr memory = Marshal.AllocHGlobal(128);
            // The start is stored encoded and the end is set equal to it, which marks an empty
            // list.
            ng = (delegate*<void>*)_encode_pointer(memory.ToPointer());
            nh = ng;
            nf = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup for the app-domain exit list, but it returns 1 whether or not the list could be
    /// set up.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain() {
        bool ready = true;
        if (EnsureExitListReady() == ready) {
            IntPtr memory = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(memory.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    /// <summary>
    /// Returns the GCHandle itself, boxed, not its target. A zero field returns null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ValueType GetManagedObjectFromHandle(StartupSupport.NativeHandle* handle) {
        uint value = (uint)(*(int*)handle);
        if (value != 0u) {
            IntPtr pointer = new IntPtr(value);
            return (ValueType)GCHandle.FromIntPtr(pointer);
        }
        return null;
    }

    /// <summary>
    /// Returns the handle of the module that defines StartupSupport.ThisModule, the module whose
    /// tokens ResolveFunctionPointer resolves.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle() {
        return typeof(StartupSupport.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The incoming value is a method token carried in a function-pointer type, not a code address.
    /// It is resolved within this module to a method handle, whose entry address is returned as a
    /// function pointer.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken) {
        IntPtr functionPointer;
        RuntimeMethodHandle methodHandle;
        ModuleHandle module = GetThisModuleHandle();
        methodHandle = module.ResolveMethodHandle((int)(void*)methodToken);
        functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
