// The generated resource files open these namespaces with 'using'; no generated type lives in them yet.
namespace Melvimex.Communication.Api.Base.Serialization
{
}

namespace Melvimex.Communication.Api.Base.Authentication
{
}

namespace Melvimex.Communication.Api.Enums
{
}

namespace Melvimex.Communication.Api.Tools
{
}

namespace Melvimex.Communication.Api.Exceptions
{
}

namespace Melvimex.Communication.Api.Models.Exceptions
{
}

namespace Melvimex.Communication.Api.Extenders
{
}

namespace Melvimex.Communication.Api.ResourceExtensions
{
}
