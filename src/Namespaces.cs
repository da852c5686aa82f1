namespace Platforms { }
namespace Core { }
namespace CustomExtensions { }
