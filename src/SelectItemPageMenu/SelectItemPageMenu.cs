// The ranking popups name this namespace in a using directive; nothing of it is used there.
namespace SelectItemPageMenu
{
}
