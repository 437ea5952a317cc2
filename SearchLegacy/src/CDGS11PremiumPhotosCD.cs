/*
 * Declares the provider for a third disc of the CDGS11 set. The constructor records its volume
 * label and starts the drive watch. Initialize looks for installed media with that label in the
 * registry. Display text comes from shared resource formats filled with this set's landing-page
 * title.
 */
using System;
using Providers;
using SearchLegacyContent;

namespace SearchLegacy
{
    [SearchProviderAttribute] // Marks this class definition as a search provider
    public class CDGS11PremiumPhotosCD : BaseLegacyProvider
    {
        public CDGS11PremiumPhotosCD()
        {
            // The label is added before FindDisc because the disc-status handler queries the
            // catalogue with VolumeLabels.
            VolumeLabels.Add("CG11_PPHTOS");
            FindDisc("CG11_PPHTOS");
        }

        public override void Initialize()
        {
            DiscoverInstalledContent("CG11_PPHTOS");
        }

        public override string Title
        {
            get { return Resources.CDGS11_Premium; }
        }

        public override string FeatureID
        {
            get { return "CDGS11Content"; }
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
            // This provider shares its logo image with the CDGS11 photos provider.
            get { return new Uri(@"pack://application:,,,/SearchLegacyContent;component/11.gif", UriKind.Absolute); }
        }

        public override Guid Guid
        {
            get { return new Guid("8f08c105-19a8-4049-8808-018845778ddd"); }
        }

    }
}
