/*
 * Declares the photos provider of the CDGS12 set. Construction records the disc label and starts
 * watching drives. Initialize looks up installed media carrying the label in the registry. The
 * remaining members return fixed display text, a logo and an identity.
 */
using System;
using Providers;
using SearchLegacyContent;

namespace SearchLegacy
{
    [SearchProviderAttribute] // Marks this class definition as a search provider
    public class CDGS12PhotosCD : BaseLegacyProvider
    {
        public CDGS12PhotosCD()
        {
            // The label is added before FindDisc because the disc-status handler filters catalogue
            // folders by VolumeLabels.
            VolumeLabels.Add("CG12_PHOTOS");
            FindDisc("CG12_PHOTOS");
        }

        public override void Initialize()
        {
            DiscoverInstalledContent("CG12_PHOTOS");
        }

        public override string Title
        {
            get { return Resources.CDGS12_Photos; }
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
            get { return new Uri(@"pack://application:,,,/SearchLegacyContent;component/12.gif", UriKind.Absolute); }
        }

        public override Guid Guid
        {
            // This provider shares its FeatureID with the CDGS12 clipart provider, so this fixed
            // Guid is what tells the two apart.
            get { return new Guid("5fd576b7-7bb2-45b5-a5de-3ea14ce87561"); }
        }

    }
}
