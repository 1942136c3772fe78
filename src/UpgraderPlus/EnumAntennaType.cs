namespace UpgraderPlus
{
    //Used internally w/ ADU Interface only...
    public enum EnumAntennaType
    {
        ANTENNA_HN221_LANDMOBILE,        //Landmobile type High-Speed-Impact (HSI)
        ANTENNA_HN222_LANDMOBILE,        //Landmobile type HighPerformance adu Antenna (HPA)
        ANTENNA_HN321_MARITIME,          //Maritime type High-Speed-Impact (HSI)
        ANTENNA_HN322_MARITIME,          //Maritime type HighPerformance adu Antenna (HPA)
        /// <summary>
        /// Values run 0 to 5 in listed order; the two failure states follow the four hardware
        /// types, so add new types above them.
        /// </summary>
        ANTENNA_INVALID,                 //ADU antenna does not match the picType
        ANTENNA_ERROR                    //Invalid FlashInfo..
    };
}
