using System;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine
{
    public static class CommonValidation
    {
        /// <summary>
        /// Throws when the event may not be used under this compute method: no event at all (the
        /// blank separator of the options list), or a deposit or withdrawal under the Canadian
        /// method, which computes mortgages only.
        /// </summary>
        public static void ValidateCustomEvent(CustomEvent customEvent, TVComputeMethod computeMethod)
        {
            if (customEvent == null)
                throw new ArgumentException("No event is chosen. [E 2001]");
            if (computeMethod == TVComputeMethod.Canadian && customEvent.GroupType == TVCustomGroupType.DepositWithdrawal)
                throw new ArgumentException(string.Format(
                    "The event \"{0}\" is a deposit or withdrawal, which the Canadian compute method does not allow. [E 2001]", customEvent.Name));
        }
    }
}
