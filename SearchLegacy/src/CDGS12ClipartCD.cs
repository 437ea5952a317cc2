/*
 * Declares the clipart provider of the CDGS12 set. The constructor registers the disc label for
 * catalogue queries and begins the drive watch. Initialize checks the registry for installed media
 * carrying that label. The landing-page strings, logo and Guid returned here are fixed.
 */
using System;
using Providers;
using SearchLegacyContent;

namespace SearchLegacy
{
    [SearchProviderAttribute] // Marks this class definition as a search provider
    public class CDGS12ClipartCD : BaseLegacyProvider
    {
        public CDGS12ClipartCD()
        {
            // The label is added before FindDisc because a disc-status change runs
            // InitializeRootPath, which depends on VolumeLabels.
            VolumeLabels.Add("CG12_CLPART");
            FindDisc("CG12_CLPART");
        }

        public override void Initialize()
        {
            DiscoverInstalledContent("CG12_CLPART");
        }

        public override string Title
        {
            get { return Resources.CDGS12_Clipart; }
        }

        public override string FeatureID
        {
            get { return "CDGS12Content"; }
        }

        public override string LandingPageTitle
        {
            get { return Resources.CDGS12; }
        }

        public override string LandingPageShortText
        {
            // The landing-page strings are resource formats filled with LandingPageTitle, so
            // changing that title changes all three of them.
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
            get { return new Uri(@"pack://application:,,,/SearchLegacyContent;component/v12.png", UriKind.Absolute); }
        }

        public override Guid Guid
        {
            get { return new Guid("0f132767-e2bc-49be-a45a-1a0a57f72a99"); }
        }

    }
}
