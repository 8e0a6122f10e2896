namespace Selvivik.Entities
{
    /// <summary>
    /// None is 0 and the default, Full is 5; later members are appended after it.
    /// </summary>
    public enum API_ACCESSLEVEL
    {
        None,
        RestAPI,
        SoapAPI,
        JSAPI,
        WebAPI,
        Full,
        SCHEMA,
        SCRIPT_RECORDING,
        PixelPerfect,
        SQLViews,
        DataAPI,
        WebDataConnector
    }
}
