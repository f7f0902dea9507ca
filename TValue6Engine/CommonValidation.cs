using System;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine
{
    public static class CommonValidation
    {
        /// <summary>Throws when the event may not be used under this compute method.</summary>
        public static void ValidateCustomEvent(CustomEvent customEvent, TVComputeMethod computeMethod)
        {
            throw new NotImplementedException();
        }
    }
}
