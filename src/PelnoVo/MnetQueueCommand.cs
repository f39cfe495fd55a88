/*
 * Numeric command codes, grouped in pairs whose second member is the first plus one.
 */
namespace PelnoVo
{
    public enum MnetQueueCommand
    {
        MNQ_NONE = 0x00,
        MNQ_QUIT = 0x01,
        MNQ_REC_STOP = 0x64,
        MNQ_REC_START = 0x65,
        MNQ_CLIP_STOP = 0xc8,
        MNQ_CLIP_START = 0xc9,
        MNQ_AUDIO_STOP = 0x258,
        MNQ_AUDIO_REOPEN = 0x259


    }
}
