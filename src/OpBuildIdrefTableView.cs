/*
 * Produces an IdrefTableView from an ODX element, going through a diagnostic layer's Accept so the
 * Visit override for its exact kind constructs the view. The result is carried back through a
 * single field that is cleared at the start of every layer visit.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefTableView : VDiagLayerVisitor
    {
        /// <summary>
        /// Not meant to be read outside the create call; overlapping calls on one instance would
        /// overwrite it.
        /// </summary>
        private IdrefTableView mpIdrefTableView;

        public OpBuildIdrefTableView()
        {
            mpIdrefTableView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefTableView = new IdrefTableView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefTableView = new IdrefTableView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefTableView = new IdrefTableView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefTableView = new IdrefTableView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefTableView = new IdrefTableView(iEcuVariant);
        }

        /// <summary>
        /// Example: a protocol given as VOdxElement passes the test, is cast, and VisitProtocol
        /// returns a view over it; a non-layer or null element gives null.
        /// </summary>
        public IdrefTableView CreateTableView(VOdxElement iOdxElement)
        {
            if (iOdxElement is VDiagLayer)
            {
                return CreateTableView(iOdxElement as VDiagLayer);
            }
            return null;
        }

        public IdrefTableView CreateTableView(VDiagLayer iDiagLayer)
        {
            mpIdrefTableView = null;
            iDiagLayer.Accept(this);
            return mpIdrefTableView;
        }

        public void DestroyTableView(IdrefTableView iTableView)
        {
            iTableView = null;
        }
    }
}
