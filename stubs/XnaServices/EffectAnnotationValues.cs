// Stand-in for XNA 4.0's EffectAnnotation.GetValueBoolean, which MonoGame's EffectAnnotation
// lacks: MonoGame's effects carry no annotation values.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class EffectAnnotationValues
    {
        public static bool GetValueBoolean(this EffectAnnotation annotation)
        {
            throw new NotSupportedException("MonoGame effects carry no annotation values: " + annotation.Name);
        }
    }
}
