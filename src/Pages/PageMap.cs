/*
 * Tells navigation which view type to create for each PageId. The 5090, 5070 and 5060 lighting ids
 * share FWLighting, while each 40-series id has its own page.
 */
using VelocityX.Pages.GPU_HWLighting;
using VelocityX.Pages.GPU_SWLightingEditor;

namespace VelocityX.Pages;

public static class PageMap
{
    /// <summary>
    /// Reading an id missing from this map through the indexer throws KeyNotFoundException, so each
    /// new PageId needs an entry here.
    /// </summary>
    public static readonly Dictionary<PageId,Type> PageTypeMap = new Dictionary<PageId, Type>{
        { PageId.GPU_Perf, typeof(GPU_Perf) }, 
        { PageId.GPU_Lighting_5090, typeof(FWLighting)}, 
        { PageId.GPU_Lighting_5070, typeof(FWLighting)}, 
        { PageId.GPU_Lighting_5060, typeof(FWLighting)}, 
        { PageId.GPU_Lighting_4090, typeof(GPU_Lighting_4090)}, 
        { PageId.GPU_Lighting_4070, typeof(GPU_Lighting_4070)}, 
        { PageId.GPU_Lighting_4060, typeof(GPU_Lighting_4060)}, 
        { PageId.SSD_Perf, typeof(SSD_Perf) }, 
        { PageId.SSD_Cooler_Perf, typeof(SSD_Cooler_Perf)}, 
        { PageId.SSD_Cooler_Lighting, typeof(SSD_Cooler_Lighting)}, 
        { PageId.SWLightingEditor, typeof(GPU_SWLightingEditor.LightEffectEditor)}, 
    };
}
