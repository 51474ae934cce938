// Stand-in for the plug-in's CloudFine.UtilityBox namespace: FishCell imports it and uses none of it.
namespace CloudFine.UtilityBox
{
    internal static class UtilityBox { }
}
