/*
 * Declares the provider for the CDGSX4 program disc. On this disc the content sits below a
 * subfolder rather than at the disc root. The constructor sets that subfolder and the label before
 * the drive watch starts. Its long landing text uses the second resource format instead of the
 * first.
 */
using System;
using Providers;
using SearchLegacyContent;

namespace SearchLegacy
{
    [SearchProviderAttribute] // Marks this class definition as a search provider
    public class CDGSX4DVD : BaseLegacyProvider
    {
        public CDGSX4DVD()
        {
            // The subfolder is set before FindDisc and Initialize can use it. Given D:\,
            // InitializeRootPath tries D:\Extras\Content and then D:\Extras, and
            // DiscoverInstalledContent joins the registry path with Extras\Content.
            ContentSubFolder = @"Extras\Content";
            VolumeLabels.Add("CGX4_PGRM");
            FindDisc("CGX4_PGRM");
        }

        public override void Initialize()
        {
            DiscoverInstalledContent("CGX4_PGRM");
        }

        public override string Title
        {
            get { return Resources.CDGS14_Content; }
        }

        public override string FeatureID
        {
            get { return "CDGSX4Content"; }
        }

        public override string LandingPageTitle
        {
            get { return Resources.CDGSX4; }
        }

        public override string LandingPageShortText
        {
            get { return string.Format(Resources.LandingPageShortText, LandingPageTitle); }
        }

        public override string LandingPageLongText
        {
            get { return string.Format(Resources.LandingPageLongText2, LandingPageTitle); }
        }

        public override string LandingPageUnavailableTooltip
        {
            get { return string.Format(Resources.LandingPageUnavailableTooltip, LandingPageTitle); }
        }

        public override Uri Logo
        {
            get { return new Uri(@"pack://application:,,,/SearchLegacyContent;component/x5-x4.png", UriKind.Absolute); }
        }

        public override Guid Guid
        {
            get { return new Guid("2c99dbed-ea96-4707-a84f-1ce60451f8ee"); }
        }

    }
}
