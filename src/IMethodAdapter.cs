/// <summary>
/// Registers a module's delegate shapes and cross-binding adaptors into its script domain.
/// </summary>
public interface IMethodAdapter
{
    void DelegaterRegister(ILRuntime.Runtime.Enviorment.AppDomain appDomain);
    void CrossBindingAdaptorRegister(ILRuntime.Runtime.Enviorment.AppDomain appDomain);
}
