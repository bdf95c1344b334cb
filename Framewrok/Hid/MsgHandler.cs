/*
 * Callback signature that receives one text message as a string.
 */
namespace Framewrok.Hid
{
    public delegate void MsgHandler(string strMsg);
}
