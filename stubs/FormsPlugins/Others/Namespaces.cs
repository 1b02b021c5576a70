// Stand-in for namespaces the Forms app imports and takes nothing from (Plugin.Media, CarouselIndicators, MultiSelectBoxView, MultiLanguage, AppCenter3rd, SaveOpenPDFPackage).
namespace Plugin.Media { class Imported { } }
namespace Plugin.Media.Abstractions { class Imported { } }
namespace CarouselIndicators.FormsPlugin.Abstractions { class Imported { } }
namespace MultiSelectBoxView { class Imported { } }
namespace MultiLanguage.Helper { class Imported { } }
namespace AppCenter3rd.push { class Imported { } }
namespace SaveOpenPDFPackage { class Imported { } }
