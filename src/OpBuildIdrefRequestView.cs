/*
 * Makes an IdrefRequestView for a diagnostic layer by visiting it, so the view constructor
 * overload that fits the layer's concrete type is the one used. Both create overloads end in the
 * same reset, Accept and return sequence on one private field.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefRequestView : VDiagLayerVisitor
    {
        /// <summary>
        /// Holds the most recent visit's view until the create method returns it.
        /// </summary>
        private IdrefRequestView mpIdrefRequestView;

        public OpBuildIdrefRequestView()
        {
            mpIdrefRequestView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefRequestView = new IdrefRequestView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefRequestView = new IdrefRequestView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefRequestView = new IdrefRequestView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefRequestView = new IdrefRequestView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefRequestView = new IdrefRequestView(iEcuVariant);
        }

        /// <summary>
        /// Only a VDiagLayer moves on; anything else, null as well, returns null, and the cast
        /// directs the call to the layer overload at compile time.
        /// </summary>
        public IdrefRequestView CreateIdrefRequestView(VOdxElement iOdxElement)
        {
            if (iOdxElement is VDiagLayer)
            {
                return CreateIdrefRequestView(iOdxElement as VDiagLayer);
            }
            return null;
        }

        public IdrefRequestView CreateIdrefRequestView(VDiagLayer iDiagLayer)
        {
            mpIdrefRequestView = null;
            iDiagLayer.Accept(this);
            return mpIdrefRequestView;
        }

        public void DestroyIdrefRequestView(IdrefRequestView iIdrefRequestView)
        {
            iIdrefRequestView = null;
        }
    }
}
