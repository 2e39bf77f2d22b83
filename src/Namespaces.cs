// Namespaces that files name in using lines but that hold no type yet.
namespace DC
{
}

namespace NorneFen.Control
{
}

namespace NorneFen.Model
{
}

namespace NorneFen.UI.Controls
{
}
