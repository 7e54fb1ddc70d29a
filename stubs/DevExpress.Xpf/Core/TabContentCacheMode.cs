// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Core.TabContentCacheMode): not served by any registry here.
namespace DevExpress.Xpf.Core
{
    /// <summary>Whether a tab group keeps the content of hidden tabs alive.</summary>
    public enum TabContentCacheMode
    {
        None,
        CacheAllTabs
    }
}
