/*
 * Declares the search provider for one content disc. The constructor records the disc's volume
 * label for catalogue queries and starts watching drives for a disc with that label. Initialize is
 * a separate step that looks the same label up among installed media in the registry. The
 * remaining members return fixed display text, a logo and a fixed identity for the host.
 */
using System;
using Providers;
using SearchLegacyContent;

namespace SearchLegacy
{
    [SearchProviderAttribute] // Marks this class definition as a search provider
    public class CDGS11ClipartCD : BaseLegacyProvider
    {
        public CDGS11ClipartCD()
        {
            // The label is added before FindDisc because a disc-status change runs
            // InitializeRootPath, which filters catalogue folders by VolumeLabels.
            VolumeLabels.Add("CG11_CLPART");
            FindDisc("CG11_CLPART");
        }

        public override void Initialize()
        {
            DiscoverInstalledContent("CG11_CLPART");
        }

        public override string Title
        {
            get 
            { return Resources.CDGS11_Clipart; }
        }

        public override string FeatureID
        {
            get 
            { return "CDGS11Content"; }
        }

        public override string LandingPageTitle
        {
            get { return Resources.CDGS11; }
        }

        public override string LandingPageShortText
        {
            get { return string.Format(Resources.LandingPageShortText, LandingPageTitle); }
        }

        public override string LandingPageLongText
        {
            get { return string.Format(Resources.LandingPageLongText1, LandingPageTitle); }
        }

        public override string LandingPageUnavailableTooltip
        {
            get { return string.Format(Resources.LandingPageUnavailableTooltip, LandingPageTitle); }
        }

        public override Uri Logo
        {
            get { return new Uri(@"pack://application:,,,/SearchLegacyContent;component/v11.png", UriKind.Absolute); }
        }

        public override Guid Guid
        {
            get { return new Guid("11567fe4-812a-47e8-8c80-c4bb9deb8e02"); }
        }

	}
}
