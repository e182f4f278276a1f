/*
 * Lists four ways date-time values can be treated when written: local, UTC, unspecified, or
 * keeping their kind.
 */
namespace Newtonsoft.Json.Converters
{
	public enum JsonDateTimeSerializationMode
	{
		Local = 0,
		Utc = 1,
		Unspecified = 2,
		RoundtripKind = 3,
	}
}
