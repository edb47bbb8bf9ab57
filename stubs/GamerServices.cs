// Stand-in for Microsoft.Xna.Framework.GamerServices (XNA 4): Xbox LIVE sign-in and Marketplace,
// which MonoGame lacks and which is not rebuilt. No gamer is ever signed in, the game is unpaid
// (trial mode) and ShowMarketplace buys nothing. Only a test's own call to SetTrialModeForTest may
// change the trial answer; no start, setting or file does. Only the members the game calls.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        static bool s_bIsTrialMode = true;

        public static bool IsTrialMode { get { return s_bIsTrialMode; } }
        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player) { }

        // For tests only
        public static void SetTrialModeForTest(bool bIsTrialMode) { s_bIsTrialMode = bIsTrialMode; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamer
    {
        public GamerPrivileges Privileges { get { return new GamerPrivileges(); } }
    }

    public static class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    // No gamer signs in: every player index answers null
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }
}
