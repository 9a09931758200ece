/*
 * Lists the equipment type codes, each a short upper-case abbreviation, which the summary labels
 * as area codes.
 */
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// ### System Code Name List ###
    /// 
    /// [Area Code]
    /// </summary>
    public enum EQP_TYPE
    {
        /// <summary>
        /// Members take default sequential values from CVD at 0 up to PNP at 51, so inserting or
        /// reordering entries shifts every later integer value.
        /// </summary>
        CVD,
        SPT,
        DRY,
        FUR,
        STR,
        CLN,
        PIC,
        PIF,
        LRP,
        AOI,
        ASL,
        CDM,
        ELL,
        PIA,
        MAC,
        INI,
        PHT,
        NTO,
        IMP,
        WET,
        CVC,
        EEL,
        BUA,
        LIB,
        CCL,
        ACP,
        OST,
        CCV,
        LCH,
        ESE,
        CTI,
        LST,
        MCC,
        EVP,
        ELA,
        MMC,
        DCT,
        ARR,
        EMA,
        PTC,
        SRM,
        AMA,
        GBA,
        TPM,
        EAI,
        TOS,
        SEM,
        PRP,
        HRF,
        SAO,
        WSI,
        PNP,
    }
}
