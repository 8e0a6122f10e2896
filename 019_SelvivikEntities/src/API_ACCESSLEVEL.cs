namespace Selvivik.Entities
{
    /// <summary>
    /// None is 0 and the default. Full has the highest value, 5.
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
        SCRIPT_RECORDING
    }
}
