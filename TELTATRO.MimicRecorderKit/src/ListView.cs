/*
 * Reads the hot item of a list view owned by another process: its label text and its bounding
 * rectangle. LVM_GETITEMTEXT and LVM_GETITEMRECT work through pointers, so the code opens the
 * owning process and allocates buffers in its address space with VirtualAllocEx. It copies the
 * request structures there with WriteProcessMemory, sends the message and reads the results back
 * with ReadProcessMemory. The LVITEM layout depends on pointer size, so one of two struct layouts
 * is chosen at runtime behind a shared interface. TryLoad turns any exception into null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicRecorderKit
{
    internal class ListView
    {
        internal static bool Matches(string className)
        {
            return className == "SysListView32";
        }
        internal static ListView TryLoad(IntPtr listViewWindowHandle)
        {
            try
            {
                return Load(listViewWindowHandle);
            }
            catch
            {
                return null;
            }
        }
        private static ListView Load(IntPtr handle)
        {
            // Nothing is read when GlobalVariables.IsWow64 is true, and the caller gets null just
            // as it does for a failure.
            if (GlobalVariables.IsWow64)
            {
                return null;
            }

            // LVM_GETHOTITEM returns the hot item's index, or -1 when there is none; that index is
            // passed unchanged to both reads below.
            int itemIndex = Win32Wrapper.SendMessageInt(handle, Win32.LVM_GETHOTITEM, 0, 0);

            uint processId;
            // The owner's process id is needed to open that process for the cross-process memory
            // work.
            Win32.GetWindowThreadProcessId(handle, out processId);

            IntPtr otherProcess = IntPtr.Zero;

            try
            {
                // VM_OPERATION permits the remote allocations and frees, and VM_READ and VM_WRITE
                // permit the memory copies in each direction.
                otherProcess = Win32.OpenProcess(Win32.ProcessAccessFlags.VM_OPERATION | Win32.ProcessAccessFlags.VM_READ | Win32.ProcessAccessFlags.VM_WRITE | Win32.ProcessAccessFlags.QUERY_INFORMATION, false, (int)processId);

                string itemText = GetItemText(handle, otherProcess, itemIndex);
                Rectangle itemRectangle = GetItemRectangle(handle, otherProcess, itemIndex);

                return new ListView(itemText, itemRectangle);
            }
            finally
            {
                // The process handle is closed after both reads whether they succeed or throw; a
                // zero handle from a failed OpenProcess is not closed.
                if (otherProcess != IntPtr.Zero)
                {
                    Win32.CloseHandle(otherProcess);
                }
            }
        }
        internal string HotItemText
        {
            get { return mHotItemText; }
        }
        internal Rectangle HotItemRectangle
        {
            get { return mHotItemRectangle; }
        }
        private ListView(string text, Rectangle rectangle)
        {
            mHotItemText = text;
            mHotItemRectangle = rectangle;
        }
        /// <summary>
        /// Fetches the text of column zero for the item. An LVITEM and a 512-byte text buffer are
        /// allocated in the other process, and the LVITEM is pointed at that remote buffer and
        /// copied over. LVM_GETITEMTEXTW then fills the buffer there, and the buffer is copied back
        /// and decoded as UTF-16.
        /// </summary>
        private static string GetItemText(IntPtr handle, IntPtr otherProcess, int itemIndex)
        {
            IntPtr buffer1RemoteView = IntPtr.Zero;
            IntPtr buffer2RemoteView = IntPtr.Zero;
            IntPtr buffer1LocalView = IntPtr.Zero;
            IntPtr buffer2LocalView = IntPtr.Zero;
            try
            {
                IListViewItem lvi = CreateListViewItem();
                int lviRequiredBytes = Marshal.SizeOf(lvi);
                buffer1RemoteView = Win32.VirtualAllocEx(otherProcess, IntPtr.Zero, (uint)lviRequiredBytes, Win32.AllocationType.Commit, Win32.MemoryProtection.ReadWrite);
                // 512 bytes hold 256 UTF-16 characters including the terminator, and the control
                // cuts longer labels to fit.
                const int textBufferInBytes = 512;
                buffer2RemoteView = Win32.VirtualAllocEx(otherProcess, IntPtr.Zero, textBufferInBytes, Win32.AllocationType.Commit, Win32.MemoryProtection.ReadWrite);
                lvi.iSubItem = 0;
                // pszText must be an address that is valid in the other process, because the
                // control writes the text there.
                lvi.pszText = buffer2RemoteView;
                // cchTextMax counts characters, not bytes: 512 / 2 = 256.
                lvi.cchTextMax = textBufferInBytes / sizeof(char);
                buffer1LocalView = Marshal.AllocHGlobal(lviRequiredBytes);
                // The struct is first marshalled into local unmanaged memory, because
                // WriteProcessMemory copies raw bytes.
                Marshal.StructureToPtr(lvi, buffer1LocalView, true);
                int written;
                Win32.WriteProcessMemory(otherProcess, buffer1RemoteView, buffer1LocalView, (uint)lviRequiredBytes, out written);
                // The item index travels in wParam and the remote LVITEM address in lParam; the
                // control's own process reads that LVITEM and writes the text into its own memory.
                Win32.SendMessage(handle, LVM_GETITEMTEXTW, (IntPtr)itemIndex, buffer1RemoteView);
                buffer2LocalView = Marshal.AllocHGlobal(textBufferInBytes);
                // The first character is zeroed so that a read which leaves the buffer untouched
                // still decodes as an empty string.
                Marshal.WriteInt16(buffer2LocalView, 0, 0);
                int read;
                Win32.ReadProcessMemory(otherProcess, buffer2RemoteView, buffer2LocalView, textBufferInBytes, out read);
                // The last character slot is forced to zero, so decoding stops inside the 512
                // bytes even when the remote text filled the buffer with no terminator.
                Marshal.WriteInt16(buffer2LocalView, textBufferInBytes - sizeof(char), 0);
                return Marshal.PtrToStringUni(buffer2LocalView);
            }
            finally
            {
                // Local buffers are freed with FreeHGlobal and remote ones are released with
                // VirtualFreeEx; each buffer is freed only if its allocation was reached.
                if (buffer2LocalView != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer2LocalView);
                }
                if (buffer1LocalView != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer1LocalView);
                }
                if (buffer2RemoteView != IntPtr.Zero)
                {
                    Win32.VirtualFreeEx(otherProcess, buffer2RemoteView, 0, Win32.AllocationType.Release);
                }
                if (buffer1RemoteView != IntPtr.Zero)
                {
                    Win32.VirtualFreeEx(otherProcess, buffer1RemoteView, 0, Win32.AllocationType.Release);
                }
            }
        }
        /// <summary>
        /// Makes the same round trip for LVM_GETITEMRECT. The RECT sent over carries the requested
        /// portion in its Left field, and the control overwrites the whole RECT with the item's
        /// bounds in the list view's client coordinates.
        /// </summary>
        private static Rectangle GetItemRectangle(IntPtr handle, IntPtr otherProcess, int itemIndex)
        {
            IntPtr buffer1RemoteView = IntPtr.Zero;
            IntPtr buffer1LocalView = IntPtr.Zero;
            try
            {
                Win32.RECT rc = new Win32.RECT();
                int rcRequiredBytes = Marshal.SizeOf(rc);
                buffer1RemoteView = Win32.VirtualAllocEx(otherProcess, IntPtr.Zero, (uint)rcRequiredBytes, Win32.AllocationType.Commit, Win32.MemoryProtection.ReadWrite);
                // LVIR_BOUNDS asks for the whole item, icon and label together.
                rc.Left = (int)ListViewItemRectangle.LVIR_BOUNDS;
                buffer1LocalView = Marshal.AllocHGlobal(rcRequiredBytes);
                Marshal.StructureToPtr(rc, buffer1LocalView, true);
                int written;
                Win32.WriteProcessMemory(otherProcess, buffer1RemoteView, buffer1LocalView, (uint)rcRequiredBytes, out written);
                Win32.SendMessage(handle, Win32.LVM_GETITEMRECT, (IntPtr)itemIndex, buffer1RemoteView);
                int read;
                // The same local buffer is reused to receive the result before it is unmarshalled.
                Win32.ReadProcessMemory(otherProcess, buffer1RemoteView, buffer1LocalView, rcRequiredBytes, out read);
                rc = (Win32.RECT)Marshal.PtrToStructure(buffer1LocalView, typeof(Win32.RECT));
                return Win32Wrapper.RECT2Rectangle(rc);
            }
            finally
            {
                if (buffer1LocalView != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer1LocalView);
                }
                if (buffer1RemoteView != IntPtr.Zero)
                {
                    Win32.VirtualFreeEx(otherProcess, buffer1RemoteView, 0, Win32.AllocationType.Release);
                }
            }
        }
        /// <summary>
        /// Picks the LVITEM layout that matches this process's pointer size: 4 bytes gives the
        /// 32-bit layout and 8 the 64-bit one. Any other size throws, which TryLoad turns into
        /// null.
        /// </summary>
        private static IListViewItem CreateListViewItem()
        {
            if (IntPtr.Size == 4)
            {
                return new ThirtyTwoBitListViewItem();
            }
            else if (IntPtr.Size == 8)
            {
                return new SixtyFourBitListViewItem();
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Unicode form of LVM_GETITEMTEXT, so the returned text is UTF-16 and matches
        /// PtrToStringUni.
        /// </summary>
        private const uint LVM_GETITEMTEXTW = 0x1073;

        private readonly string mHotItemText;
        private readonly Rectangle mHotItemRectangle;

        /// <summary>
        /// Values for the LVITEM mask field, typed so that the interface's mask property matches
        /// the native unsigned field; the code shown sets no flag.
        /// </summary>
        [Flags]
        private enum ListViewItemFlag : uint
        {
            LVIF_TEXT = 0x0001,
            LVIF_IMAGE = 0x0002,
            LVIF_PARAM = 0x0004,
            LVIF_STATE = 0x0008,
            LVIF_INDENT = 0x0010,
            LVIF_GROUPID = 0x0100,
            LVIF_COLUMNS = 0x0200,
            LVIF_NORECOMPUTE = 0x0800,
            LVIF_DI_SETITEM = 0x1000,
            LVIF_COLFMT = 0x00010000
        }
        /// <summary>
        /// State bits for the LVITEM state fields; the two masks cover the overlay-image and
        /// state-image index nibbles.
        /// </summary>
        [Flags]
        private enum ListViewItemState : uint
        {
            LVIS_FOCUSED = 0x0001,
            LVIS_SELECTED = 0x0002,
            LVIS_CUT = 0x0004,
            LVIS_DROPHILITED = 0x0008,
            LVIS_GLOW = 0x0010,
            LVIS_ACTIVATING = 0x0020,

            LVIS_OVERLAYMASK = 0x0F00,
            LVIS_STATEIMAGEMASK = 0xF000,
        }
        /// <summary>
        /// Portion codes for LVM_GETITEMRECT, passed in RECT.Left.
        /// </summary>
        private enum ListViewItemRectangle
        {
            LVIR_BOUNDS = 0,
            LVIR_ICON = 1,
            LVIR_LABEL = 2,
            LVIR_SELECTBOUNDS = 3,
        }
        /// <summary>
        /// Special iGroupId values; giving the field this enum type keeps the native 32-bit width.
        /// </summary>
        private enum GroupId
        {
            I_GROUPIDCALLBACK = -1,
            I_GROUPIDNONE = -2,
        }

        /// <summary>
        /// Common view of the two LVITEM layouts, so GetItemText can set fields without knowing
        /// which one it holds. The struct is boxed behind the interface, so the setters change the
        /// boxed copy, and Marshal.StructureToPtr then reads that copy.
        /// </summary>
        private interface IListViewItem
        {
            ListViewItemFlag mask { get; set; }
            int iItem { get; set; }
            int iSubItem { get; set; }
            uint state { get; set; }
            ListViewItemState stateMask { get; set; }
            IntPtr pszText { get; set; }
            int cchTextMax { get; set; }
            int iImage { get; set; }
            IntPtr lParam { get; set; }
            int iIndent { get; set; }
            GroupId iGroupId { get; set; }
            uint cColumns { get; set; }
            IntPtr puColumns { get; set; }
            IntPtr piColFmt { get; set; }
            int iGroup { get; set; }
        }
        /// <summary>
        /// LVITEM as laid out for 32-bit processes. Every field, pointers included, is 4 bytes, so
        /// the default sequential layout matches the native structure with no padding: 15 fields
        /// make 60 bytes.
        /// </summary>
        private struct ThirtyTwoBitListViewItem : IListViewItem
        {
            private ListViewItemFlag _mask;
            private int _iItem;
            private int _iSubItem;
            private uint _state;
            private ListViewItemState _stateMask;
            private IntPtr _pszText;
            private int _cchTextMax;
            private int _iImage;
            private IntPtr _lParam;
            private int _iIndent;
            private GroupId _iGroupId;
            private uint _cColumns;
            private IntPtr _puColumns;
            private IntPtr _piColFmt;
            private int _iGroup;

            public ListViewItemFlag mask
            {
                get { return _mask; }
                set { _mask = value; }
            }
            public int iItem
            {
                get { return _iItem; }
                set { _iItem = value; }
            }
            public int iSubItem
            {
                get { return _iSubItem; }
                set { _iSubItem = value; }
            }
            public uint state
            {
                get { return _state; }
                set { _state = value; }
            }
            public ListViewItemState stateMask
            {
                get { return _stateMask; }
                set { _stateMask = value; }
            }
            public IntPtr pszText
            {
                get { return _pszText; }
                set { _pszText = value; }
            }
            public int cchTextMax
            {
                get { return _cchTextMax; }
                set { _cchTextMax = value; }
            }
            public int iImage
            {
                get { return _iImage; }
                set { _iImage = value; }
            }
            public IntPtr lParam
            {
                get { return _lParam; }
                set { _lParam = value; }
            }
            public int iIndent
            {
                get { return _iIndent; }
                set { _iIndent = value; }
            }
            public GroupId iGroupId
            {
                get { return _iGroupId; }
                set { _iGroupId = value; }
            }
            public uint cColumns
            {
                get { return _cColumns; }
                set { _cColumns = value; }
            }
            public IntPtr puColumns
            {
                get { return _puColumns; }
                set { _puColumns = value; }
            }
            public IntPtr piColFmt
            {
                get { return _piColFmt; }
                set { _piColFmt = value; }
            }
            public int iGroup
            {
                get { return _iGroup; }
                set { _iGroup = value; }
            }
        }
        /// <summary>
        /// LVITEM as laid out for 64-bit processes, where pointers must sit on 8-byte boundaries;
        /// the filler ints reproduce the native padding explicitly, giving 88 bytes in all.
        /// </summary>
        private struct SixtyFourBitListViewItem : IListViewItem
        {
            private ListViewItemFlag _mask;
            private int _iItem;
            private int _iSubItem;
            private uint _state;
            private ListViewItemState _stateMask;
            /// <summary>
            /// Pads the five leading 4-byte fields from 20 to 24 bytes so that pszText is 8-byte
            /// aligned.
            /// </summary>
            private int _______filler1;
            private IntPtr _pszText;
            private int _cchTextMax;
            private int _iImage;
            private IntPtr _lParam;
            private int _iIndent;
            private GroupId _iGroupId;
            private uint _cColumns;
            /// <summary>
            /// After cColumns the offset is 60, and this pads it to 64 for puColumns.
            /// </summary>
            private int _______filler2;
            private IntPtr _puColumns;
            private IntPtr _piColFmt;
            private int _iGroup;
            /// <summary>
            /// Trailing pad rounds the struct from 84 to 88 bytes, a multiple of 8, as required for
            /// arrays of 8-byte-aligned structs.
            /// </summary>
            private int _______filler3;

            public ListViewItemFlag mask
            {
                get { return _mask; }
                set { _mask = value; }
            }
            public int iItem
            {
                get { return _iItem; }
                set { _iItem = value; }
            }
            public int iSubItem
            {
                get { return _iSubItem; }
                set { _iSubItem = value; }
            }
            public uint state
            {
                get { return _state; }
                set { _state = value; }
            }
            public ListViewItemState stateMask
            {
                get { return _stateMask; }
                set { _stateMask = value; }
            }
            public IntPtr pszText
            {
                get { return _pszText; }
                set { _pszText = value; }
            }
            public int cchTextMax
            {
                get { return _cchTextMax; }
                set { _cchTextMax = value; }
            }
            public int iImage
            {
                get { return _iImage; }
                set { _iImage = value; }
            }
            public IntPtr lParam
            {
                get { return _lParam; }
                set { _lParam = value; }
            }
            public int iIndent
            {
                get { return _iIndent; }
                set { _iIndent = value; }
            }
            public GroupId iGroupId
            {
                get { return _iGroupId; }
                set { _iGroupId = value; }
            }
            public uint cColumns
            {
                get { return _cColumns; }
                set { _cColumns = value; }
            }
            public IntPtr puColumns
            {
                get { return _puColumns; }
                set { _puColumns = value; }
            }
            public IntPtr piColFmt
            {
                get { return _piColFmt; }
                set { _piColFmt = value; }
            }
            public int iGroup
            {
                get { return _iGroup; }
                set { _iGroup = value; }
            }
        }
    }
}
