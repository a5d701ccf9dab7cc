/*
 * Enum of request states: loading, error, unknown, complete, or no result.
 */
namespace AppMarket
{
    enum RequestEnum
    {
        RequestEnum_Loading,
        RequestEnum_Error,
        RequestEnum_Unkown,
        RequestEnum_Complete,
        RequestEnum_NoResult
    }
}
