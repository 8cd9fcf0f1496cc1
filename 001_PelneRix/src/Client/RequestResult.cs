/*
 * Byte-backed result codes: message received or not, invalid handle, timeout, error.
 */
namespace PelneRix.Client
{
	public enum RequestResult : byte {
		rrMessageReceived,
		rrMessageNotReceived,
		rrInvalidHandle,
		rrTimeOut,
		rrError
	}
}
