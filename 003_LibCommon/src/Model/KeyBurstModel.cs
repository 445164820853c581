/*
 * Holds one burst setting for a key: a key id, a trigger type and a frequency, each one byte from
 * 0 to 255. KeyBurstReport carries an instance as KeyBrustInfo.
 */
namespace LibCommon.Model
{
    public class KeyBurstModel
    {
        private byte _KeyId;
        public byte KeyId
        {
            get { return _KeyId; }
            set { _KeyId = value; }
        }

        private byte _triggerType;

        public byte TriggerType
        {
            get { return _triggerType; }
            set { _triggerType = value; }
        }

        private byte _frequence;
        public byte Frequence
        {
            get { return _frequence; }
            set { _frequence = value; }
        }
    }
}
