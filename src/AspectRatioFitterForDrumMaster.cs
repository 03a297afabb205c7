/*
 * When the current exercise is infinite, raises the inherited minAspectRatioUpperBound to a
 * serialized value, then runs the base setup.
 */
using UnityEngine;
using Draravik.Base;
using Draravik.Common.EnumExtension;
using Draravik.Common.Extensions;

public class AspectRatioFitterForDrumMaster : AspectRatioFitterByOrthographicSize
{
    /// <summary>
    /// Inspector-editable bound, 2.3 by default, used only for infinite exercises.
    /// </summary>
    [SerializeField] float infiniteMinAspectRatioUpperBound = 2.3f;

    protected override void Setup()
    {
        if(Overlord.CurrentExercise.IsInfinite()) // if exercise is infinite, it won't fit og aspectRatio. 
        {
            minAspectRatioUpperBound = infiniteMinAspectRatioUpperBound;
        }

        base.Setup();
    }
}

namespace Draravik.Common.EnumExtension { }
namespace Draravik.Common.Extensions { }
