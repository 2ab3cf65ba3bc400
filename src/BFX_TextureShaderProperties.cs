/*
 * Member names are spelled as shader property names, so calling ToString() on a value returns that
 * exact text.
 */
using UnityEngine;

public enum BFX_TextureShaderProperties {
    _MainTex,
    _DistortTex,
    _Mask,
    _Cutout,
    _CutoutTex,
    _Bump,
    _BumpTex,
    _EmissionTex
}
