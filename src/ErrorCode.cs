/// <summary>
/// Error codes shown to the player (Alert's error view); ToText gives the code's text, and Alert
/// words "1001" as a network error and "9999" as an application error.
/// </summary>
public enum ErrorCode
{
	[Text("9999")] SERVER_DEFAULT_ERROR,
	[Text("1001")] SERVER_FAILED_CONNECTION,
	[Text("1002")] SERVER_REQUEST_TIMEOUT,
	[Text("1003")] SERVER_SESSION_TIMEOUT,
	[Text("1004")] SERVER_FAILED_PARSE_REQUEST,
	[Text("1005")] SERVER_FAILED_PARSE_RESPONSE,
	[Text("2001")] SHOP_INVALID_PARAM,
	[Text("2002")] SHOP_INVALID_RECEIPT,
	[Text("2003")] SHOP_PURCHASED,
	[Text("2004")] SHOP_ILLEGAL_DATA,
	[Text("2005")] SHOP_COST_MONEY_ZERO,
	[Text("2006")] SHOP_NODATA_MAINTENAUNCE,
}
