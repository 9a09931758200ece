// Namespaces the designer's files name in a using line but hold no type (yet).
namespace Jalvatia.Designer.Data { }
namespace Jalvatia.Designer.DataClass.Enums { }
namespace Jalvatia.Designer.Include { }
namespace Jalvatia.Designer.MouseControl { }
namespace Jalvatia.Designer.Element { }
namespace Jalvatia.Designer.UI.Helper { }
namespace Jalvatia.Model.Values { }
namespace Jalvatia.Model_Editor.Util { }
namespace Jalvatia.UI.Base.Utils { }
