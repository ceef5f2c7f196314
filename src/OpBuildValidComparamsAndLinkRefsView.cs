/*
 * Creates a ValidComparamsAndLinkRefsView for a logical link, forwarding the flag that makes the
 * physical vehicle link's refs the target.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
	[Serializable]
	public class OpBuildValidComparamsAndLinkRefsView
	{
		#region methods

		public ValidComparamsAndLinkRefsView CreateComparamsAndLinkRefsView(VLogicalLink logicalLink, bool atPhysicalVehicleLink)
		{
			return new ValidComparamsAndLinkRefsView(logicalLink, atPhysicalVehicleLink);
		}

		#endregion
	}
}
