/*
 * Declares the native layouts and P/Invoke entry points used for acquisition: libusb-1.0 for
 * opening the unit, control requests and asynchronous bulk transfers, and the C runtime for raw
 * memory and FILE output. The structs use sequential layout so that pointers to them can cross the
 * native boundary unchanged. The device handle and FILE types are empty structs that are only ever
 * used through pointers. Sleep is the only member with a managed body.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MegamicrosACQ32
{
    /// <summary>
    /// Poignée opaque d'un périphérique ouvert par libusb.
    /// </summary>
    public struct libusb_device_handle
    {
    }

    /// <summary>
    /// Flux FILE du runtime C, opaque.
    /// </summary>
    public struct _iobuf
    {
    }

    /// <summary>
    /// Numeric values match libusb's own status codes. They are read from transfer-&gt;status once
    /// the completion callback runs.
    /// </summary>
    public enum libusb_transfer_status
    {
        LIBUSB_TRANSFER_COMPLETED = 0,
        LIBUSB_TRANSFER_ERROR = 1,
        LIBUSB_TRANSFER_TIMED_OUT = 2,
        LIBUSB_TRANSFER_CANCELLED = 3,
        LIBUSB_TRANSFER_STALL = 4,
        LIBUSB_TRANSFER_NO_DEVICE = 5,
        LIBUSB_TRANSFER_OVERFLOW = 6
    }

    /// <summary>
    /// struct libusb_transfer de libusb 1.0, champ pour champ ; les descripteurs isochrones qui
    /// suivent num_iso_packets ne sont pas utilisés.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct libusb_transfer
    {
        /// <summary>
        /// Field order and widths must match the native struct exactly. Status and actual_length
        /// are written through pointers returned by libusb, so any reordering shifts their offsets.
        /// </summary>
        public libusb_device_handle* dev_handle;
        public byte flags;
        public byte endpoint;
        public byte type;
        /// <summary>
        /// Timeout for the transfer, in milliseconds.
        /// </summary>
        public uint timeout;
        public libusb_transfer_status status;
        public int length;
        public int actual_length;
        /// <summary>
        /// Holds a native function pointer. A delegate placed here has to stay referenced for as
        /// long as the transfer is in flight, or its pointer becomes invalid.
        /// </summary>
        public IntPtr callback;
        public void* user_data;
        public byte* buffer;
        public int num_iso_packets;
    }

    /// <summary>
    /// Cdecl matches the convention libusb uses to call completion callbacks.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void libusb_transfer_cb_fn(libusb_transfer* transfer);

    /// <summary>
    /// struct timeval du système (deux long de 64 bits).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct timeval
    {
        /// <summary>
        /// Both fields are 64-bit, so a pointer to this struct is passed as 16 bytes.
        /// </summary>
        public long tv_sec;
        public long tv_usec;
    }

    /// <summary>
    /// Fonctions natives du programme : libusb-1.0 et le runtime C (fichiers, mémoire).
    /// </summary>
    public static unsafe class Module1
    {
        private const string LIBUSB = "libusb-1.0.so.0";
        private const string CRT = "msvcrt";

        /// <summary>
        /// libusb's code for a bulk endpoint, stored in libusb_transfer.type.
        /// </summary>
        public const byte LIBUSB_TRANSFER_TYPE_BULK = 2;

        /// <summary>
        /// Returns uninitialised memory, or null when the allocation fails.
        /// </summary>
        [DllImport(CRT, CallingConvention = CallingConvention.Cdecl)]
        public static extern void* malloc(ulong size);

        /// <summary>
        /// The cast maps any value above int.MaxValue to a negative int. For example, uint.MaxValue
        /// becomes -1, which Thread.Sleep treats as an infinite wait.
        /// </summary>
        public static void Sleep(uint ms)
        {
            Thread.Sleep((int)ms);
        }

        [DllImport(CRT, CallingConvention = CallingConvention.Cdecl)]
        public static extern _iobuf* fopen(string filename, string mode);

        /// <summary>
        /// Returns the number of items written, which is less than count on error.
        /// </summary>
        [DllImport(CRT, CallingConvention = CallingConvention.Cdecl)]
        public static extern ulong fwrite(void* ptr, ulong size, ulong count, _iobuf* stream);

        [DllImport(CRT, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fclose(_iobuf* stream);

        /// <summary>
        /// Writes the new context through ctx and returns 0 on success.
        /// </summary>
        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libusb_init(void** ctx);

        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libusb_set_debug(void* ctx, int level);

        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libusb_exit(void* ctx);

        /// <summary>
        /// Returns null when no device with this vendor and product id can be opened. A null ctx
        /// selects libusb's default context.
        /// </summary>
        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern libusb_device_handle* libusb_open_device_with_vid_pid(void* ctx, ushort vendor_id, ushort product_id);

        /// <summary>
        /// Returns 0 on success. A claim fails while another handle still holds the interface.
        /// </summary>
        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libusb_claim_interface(libusb_device_handle* dev_handle, int interface_number);

        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libusb_release_interface(libusb_device_handle* dev_handle, int interface_number);

        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libusb_close(libusb_device_handle* dev_handle);

        /// <summary>
        /// Returns the number of bytes transferred, or a negative libusb error code.
        /// </summary>
        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libusb_control_transfer(libusb_device_handle* dev_handle, byte request_type, byte bRequest, ushort wValue, ushort wIndex, byte* data, ushort wLength, uint timeout);

        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern libusb_transfer* libusb_alloc_transfer(int iso_packets);

        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libusb_submit_transfer(libusb_transfer* transfer);

        /// <summary>
        /// Cancellation is asynchronous: the callback still runs later, with status CANCELLED.
        /// </summary>
        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libusb_cancel_transfer(libusb_transfer* transfer);

        /// <summary>
        /// Completion callbacks run on the calling thread, inside this call.
        /// </summary>
        [DllImport(LIBUSB, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libusb_handle_events_timeout(void* ctx, timeval* tv);
    }
}
