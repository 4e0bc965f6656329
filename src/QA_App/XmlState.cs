/*
 * Eleven named states valued 0 to 10 in declaration order, UNKNOWN last.
 */
namespace QA_App {
    enum XmlState {
        ID,
        NAME,
        SERIAL_HEAD,
        VOLTAGE,
        CURRENT,
        POWER,
        TEMP,
        UTILITY,
        CONN,
        CUST,
        UNKNOWN
    }
}
