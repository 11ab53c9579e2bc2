/*
 * Pairs a virtual mode type, VM_NONE by default, with an integer map value that starts at 0.
 */
using Nova.LCT.GigabitSystem.Common;

namespace SCRConversionTool
{
    public class VirtualModeData
    {
        public VirtualModeType virtualModeType = VirtualModeType.VM_NONE;
        public int virtualMap = 0;
    }
}
