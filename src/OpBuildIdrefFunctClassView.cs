/*
 * Hands out an IdrefFunctClassView for a diagnostic layer using double dispatch: Accept on the
 * layer selects one of the five Visit overrides, each of which wraps the very layer it receives.
 * The generic entry point narrows an ODX element to a layer, and the layer entry point clears the
 * shared field, runs the visit and returns what it holds.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefFunctClassView : VDiagLayerVisitor
    {
        private IdrefFunctClassView mpIdrefFunctClassView;

        public OpBuildIdrefFunctClassView()
        {
            mpIdrefFunctClassView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefFunctClassView = new IdrefFunctClassView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefFunctClassView = new IdrefFunctClassView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefFunctClassView = new IdrefFunctClassView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefFunctClassView = new IdrefFunctClassView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefFunctClassView = new IdrefFunctClassView(iEcuVariant);
        }

        /// <summary>
        /// Example: an ECU variant passed as VOdxElement goes through the cast to the layer
        /// overload, then VisitEcuVariant, and comes back as a view over that variant; a non-layer
        /// element returns null.
        /// </summary>
        public IdrefFunctClassView CreateIdrefFunctClassView(VOdxElement iOdxElement)
        {
            if (iOdxElement is VDiagLayer)
            {
                return CreateIdrefFunctClassView(iOdxElement as VDiagLayer);
            }
            return null;
        }

        public IdrefFunctClassView CreateIdrefFunctClassView(VDiagLayer iDiagLayer)
        {
            mpIdrefFunctClassView = null;
            iDiagLayer.Accept(this);
            return mpIdrefFunctClassView;
        }

        public void DestroyIdrefFunctClassView(IdrefFunctClassView iIdrefFunctClassView)
        {
            iIdrefFunctClassView = null;
        }
    }
}
