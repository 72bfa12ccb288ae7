/*
 * Automatic generation modes carried in messages from the UI: Row or Peripheral.
 */
namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI;


public enum AutoGenerationType
{
    Row,
    Peripheral
};
