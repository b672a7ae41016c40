// Namespaces that the app's files import and that hold nothing of their own here.
namespace openCanardService.Mac
{
}

namespace openCanardService.Core
{
}

namespace OpenNotes.Common.Mac
{
}

namespace OpenNotes.Model
{
}
