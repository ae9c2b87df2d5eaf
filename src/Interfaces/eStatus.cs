namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// Status codes of a command; OK and SUCCESS are other names of Success, Failed of Failure.
    /// </summary>
    public enum eStatus
    {
        Success,
        OK = Success,
        SUCCESS = Success,
        Failure,
        Failed = Failure,
        Error,
        Exception,
        InvalidArguments,
        INTERNAL_OPERATION_ERROR,
        USER_INPUT_FILE_FAILURE
    }
}
