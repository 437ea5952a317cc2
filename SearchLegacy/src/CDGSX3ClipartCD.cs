/*
 * Declares the clipart provider of the CDGSX3 set. The constructor records the disc label for
 * catalogue queries and starts the drive watch. Initialize is the separate registry lookup of
 * installed media with that label. The other members return fixed display strings, a logo and the
 * provider's Guid.
 */
using System;
using Providers;
using SearchLegacyContent;

namespace SearchLegacy
{
    [SearchProviderAttribute] // Marks this class definition as a search provider
    public class CDGSX3ClipartCD : BaseLegacyProvider
    {
        public CDGSX3ClipartCD()
        {
            // The label is added before FindDisc because a disc-status change runs
            // InitializeRootPath, which filters catalogue folders by VolumeLabels.
            VolumeLabels.Add("CGX3_CLPART");
            FindDisc("CGX3_CLPART");
        }

        public override void Initialize()
        {
            DiscoverInstalledContent("CGX3_CLPART");
        }

        public override string Title
        {
            get { return Resources.CDGS13_Clipart; }
        }

        public override string FeatureID
        {
            // This FeatureID is shared with the CDGSX3 photos provider; only the Guid differs
            // between them.
            get { return "CDGSX3Content"; }
        }

        public override string LandingPageTitle
        {
            get { return Resources.CDGSX3; }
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
            get { return new Uri(@"pack://application:,,,/SearchLegacyContent;component/x3.png", UriKind.Absolute); }
        }

        public override Guid Guid
        {
            get { return new Guid("47bfc830-14ea-4ac2-af2d-b9ec88c82a2e"); }
        }

    }
}
