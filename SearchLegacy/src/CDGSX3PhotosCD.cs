/*
 * Declares the photos provider of the CDGSX3 set. Construction registers the disc label and begins
 * watching drives for it. Initialize looks up installed media carrying the same label in the
 * registry. Titles, landing-page text, logo and Guid are fixed values.
 */
using System;
using Providers;
using SearchLegacyContent;

namespace SearchLegacy
{
    [SearchProviderAttribute] // Marks this class definition as a search provider
    public class CDGSX3PhotosCD : BaseLegacyProvider
    {
        public CDGSX3PhotosCD()
        {
            // The label is added before FindDisc because the disc-status handler queries the
            // catalogue with VolumeLabels.
            VolumeLabels.Add("CGX3_PHOTOS");
            FindDisc("CGX3_PHOTOS");
        }

        public override void Initialize()
        {
            DiscoverInstalledContent("CGX3_PHOTOS");
        }

        public override string Title
        {
            get { return Resources.CDGS13_Photos; }
        }

        public override string FeatureID
        {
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
            // This provider uses the same logo as the CDGSX3 clipart provider.
            get { return new Uri(@"pack://application:,,,/SearchLegacyContent;component/x3.png", UriKind.Absolute); }
        }

        public override Guid Guid
        {
            get { return new Guid("8e5db02e-1498-4720-be6d-029a0b05bf37"); }
        }
    }
}
