/*
 * Finds the base variant an ECU variant derives from by scanning its parent references.
 */
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    public static class ViewHelper
    {
        public static VBaseVariant GetBaseVariantForEcuVariant(VEcuVariant ecuVariant)
        {
            // The first base-variant reference that resolves wins; other reference kinds and
            // unresolved ones are skipped, giving null if none qualify.
            foreach (VParentRef parentRef in ecuVariant.ParentRefCollection())
            {
                VBaseVariantRef baseVariantRef = parentRef as VBaseVariantRef;
                if (baseVariantRef != null && baseVariantRef.HasBaseVariant())
                {
                    return baseVariantRef.GetBaseVariant();
                }
            }
            return null;
        }
    }
}
