namespace VelroRen.I18nResources
{
    /// <summary>
    /// Owner type of the string resource keys (I18nProvider): the strings of
    /// StringResource.xaml are keyed by ComponentResourceKey(typeof(I18nResource), name).
    /// </summary>
    public class I18nResource
    {
    }
}
