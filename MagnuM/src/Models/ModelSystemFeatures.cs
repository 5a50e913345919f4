/*
 * A list of model features that adds nothing to List<EModelFeature>.
 */
using MagnuM.Enums;
using System.Collections.Generic;

namespace MagnuM.Models
{
    public class ModelSystemFeatures : List<EModelFeature>
    {
    }
}
