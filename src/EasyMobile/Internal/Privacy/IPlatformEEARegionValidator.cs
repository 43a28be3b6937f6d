/*
 * Contract for checking EEA region status with a list of methods, giving the result through a
 * callback.
 */
using System;
using System.Collections.Generic;

namespace EasyMobile.Internal.Privacy
{
    internal interface IPlatformEEARegionValidator
    {
        void ValidateEEARegionStatus(List<EEARegionValidationMethods> methods, Action<EEARegionStatus> callback);
    }
}
