// Stand-in for MSAL's exception family: MsalException with its ErrorCode, the service exception,
// and MsalUiRequiredException with its classification.
using System;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Mirrors MSAL's exception chain, but Classification is never set here, so it always reads
    /// None.
    /// </summary>
    public class MsalException : Exception
    {
        public string ErrorCode { get; }

        public MsalException(string errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
        }
    }

    public class MsalServiceException : MsalException
    {
        public MsalServiceException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }

    public class MsalUiRequiredException : MsalServiceException
    {
        public UiRequiredExceptionClassification Classification { get; }

        public MsalUiRequiredException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }

    public enum UiRequiredExceptionClassification
    {
        None,
        MessageOnly,
        BasicAction,
        AdditionalAction,
        ConsentRequired,
        AcquireTokenSilentFailed
    }
}
