// Stand-in for the vendor's touch-panel NFC reader wrapper (SipoTpNfc_dll.SipoTpNfc_Reg): no such
// reader is present, so it reports version and model 0, never opens and never calls back.
using System;

namespace SipoTpNfc_dll
{
    public class SipoTpNfc_Reg
    {
        public SipoTpNfc_Reg(Action onPhoneTouched)
        {
        }

        public int SipoTpNfc_GetVer(ref int ver, ref int model)
        {
            ver = 0;
            model = 0;
            return 0;
        }

        public int SipoTpNfc_Start() => 0;

        public int SipoTpNfc_UnReg() => 0;

        public int SipoTp_Suspend() => 0;

        public int SipoTp_Resume() => 0;

        public int SipoTpNfc_WrBuff(byte[] buf, int offset, int len) => 0;

        public bool isOpen() => false;
    }
}
