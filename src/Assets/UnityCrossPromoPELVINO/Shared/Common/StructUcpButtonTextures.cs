using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Shared.Common
{
    /// <summary>
    /// The textures of the cross-promo button for a campaign.
    /// </summary>
    public struct StructUcpButtonTextures
    {
        public Texture2D TexturesButtonNormal;
    }
}
