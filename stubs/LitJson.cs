// LitJson comes from NuGet; ILRuntime's fork adds JsonMapper.RegisterILRuntimeCLRRedirection, which has
// nothing to redirect when scripts run on the CLR, so this stand-in adds it as a plain static extension.
namespace LitJson
{
    public static class JsonMapperILRuntime
    {
        extension(JsonMapper)
        {
            public static void RegisterILRuntimeCLRRedirection(ILRuntime.Runtime.Enviorment.AppDomain appdomain) { }
        }
    }
}
