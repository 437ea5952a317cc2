/*
 * Declares the provider for another content disc, identified by its volume label. Construction
 * records the label for catalogue queries and starts the drive watch. Initialize is the separate
 * registry lookup of installed media that carry the same label. The other members return fixed
 * display strings, a logo and the provider's Guid.
 */
using System;
using Providers;
using SearchLegacyContent;

namespace SearchLegacy
{
    [SearchProviderAttribute] // Marks this class definition as a search provider
    public class CDGS11PhotosCD : BaseLegacyProvider
    {
        public CDGS11PhotosCD()
        {
            // The label is added before FindDisc because a disc-status change calls
            // InitializeRootPath, which filters catalogue folders by VolumeLabels.
            VolumeLabels.Add("CG11_PHOTOS");
            FindDisc("CG11_PHOTOS");
        }

        public override void Initialize()
        {
            DiscoverInstalledContent("CG11_PHOTOS");
        }

        public override string Title
        {
            get { return Resources.CDGS11_Photos; }
        }

        public override string FeatureID
        {
            // All three CDGS11 providers shown return this same FeatureID, so only their Guid
            // values tell them apart.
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
            get { return new Uri(@"pack://application:,,,/SearchLegacyContent;component/11.gif", UriKind.Absolute); }
        }

        public override Guid Guid
        {
            get { return new Guid("dde34d06-f280-4f1c-9dbb-3487c120d76d"); }
        }

    }
}
