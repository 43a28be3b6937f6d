// Stand-in for the EasyMobile plug-in: only the two enums that IPlatformEEARegionValidator names.
namespace EasyMobile
{
    public enum EEARegionStatus
    {
        Unknown,
        InEEA,
        NotInEEA
    }

    public enum EEARegionValidationMethods
    {
        GooglePlayService,
        Telephony,
        Timezone,
        Locale
    }
}
