using System;
using System.Collections.Generic;

namespace FenbeTec
{
    // The ad platforms of this game, as PriledexAdsUtils downloads them.
    [Serializable]
    public class GameAdvertisementInfo
    {
        public List<PlatformInfo> platforms;
    }
}
