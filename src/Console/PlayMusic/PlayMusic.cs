/*
 * Player.cs imports this namespace; nothing in it is used yet.
 */
namespace UseFullFunctions.Console.PlayMusic
{
}
