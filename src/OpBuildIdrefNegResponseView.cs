/*
 * Supplies an IdrefNegResponseView tied to a diagnostic layer. Construction happens inside the
 * Visit override for the layer's kind, reached through the layer's Accept; the view is passed back
 * through one private field that the create method clears, fills by visiting, then returns.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefNegResponseView : VDiagLayerVisitor
    {
        /// <summary>
        /// Shared between the visit and create steps, so its value is only meaningful right after a
        /// create call on this instance.
        /// </summary>
        private IdrefNegResponseView mpIdrefNegResponseView;

        public OpBuildIdrefNegResponseView()
        {
            mpIdrefNegResponseView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefNegResponseView = new IdrefNegResponseView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefNegResponseView = new IdrefNegResponseView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefNegResponseView = new IdrefNegResponseView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefNegResponseView = new IdrefNegResponseView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefNegResponseView = new IdrefNegResponseView(iEcuVariant);
        }

        public IdrefNegResponseView CreateIdrefNegResponseView(VOdxElement iOdxElement)
        {
            // Null and non-layer elements stop here with null; the cast makes the call resolve to
            // the VDiagLayer overload rather than recursing.
            if (iOdxElement is VDiagLayer)
            {
                return CreateIdrefNegResponseView(iOdxElement as VDiagLayer);
            }
            return null;
        }

        public IdrefNegResponseView CreateIdrefNegResponseView(VDiagLayer iDiagLayer)
        {
            mpIdrefNegResponseView = null;
            iDiagLayer.Accept(this);
            return mpIdrefNegResponseView;
        }

        public void DestroyIdrefNegResponseView(IdrefNegResponseView iIdrefNegResponseView)
        {
            iIdrefNegResponseView = null;
        }
    }
}
