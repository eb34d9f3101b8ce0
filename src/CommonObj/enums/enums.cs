// The model files import this namespace; nothing in it is used yet.
namespace CommonObj.enums
{
}
