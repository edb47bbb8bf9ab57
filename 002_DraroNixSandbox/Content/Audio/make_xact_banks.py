#!/usr/bin/env python3
# Writes placeholder XACT banks beside this script: ES7_Audio.xgs (categories Global, Default, Music),
# "Wave Bank.xwb" (one short silent 16-bit PCM wave per cue) and "Sound Bank.xsb" (one simple cue per name).
# Only the fields MonoGame's AudioEngine, WaveBank and SoundBank readers use are filled in.
import os
import struct

CUES = ["ES7_TitleTheme", "ES7_TheSetupScreenSong", "ES7_OneDayInTheNorthPole", "ES7_The11thHour",
        "ES7_TheItemShopSong", "ES7_NorthpoleAdventureToTheMax", "ES7_Melancholyish",
        "ES7_Cue_TheWinnerIsYou", "ES7_Cue_StageFailed",
        "ES7_Level_Music_1", "ES7_Level_Music_2", "ES7_Level_Music_3", "ES7_Boss_Music"]
CATEGORIES = ["Global", "Default", "Music"]
EVENT, MUSIC = 1, 2            # category of the two event cues (Default) and of the music cues
WAVE_BANK = "Wave Bank"
RATE, SAMPLES = 22050, 2205    # 0.1 s of mono 16-bit silence
ZERO_DB = 0xB4                 # XACT volume byte for 0 dB
OUT = os.path.dirname(os.path.abspath(__file__))


def name64(s):
    return s.encode("ascii").ljust(64, b"\0")


def xgs():
    # header (77 bytes), then 10-byte category records, then their names
    cats = b"".join(struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0, ZERO_DB, 0) for _ in CATEGORIES)
    names = b"".join(c.encode("ascii") + b"\0" for c in CATEGORIES)
    cats_at = 77
    names_at = cats_at + len(cats)
    head = b"XGSF" + struct.pack("<HHHIIB", 45, 42, 0, 0, 0, 3)
    head += struct.pack("<HHHHHHH", len(CATEGORIES), 0, 0, 0, 0, 0, 0)
    head += struct.pack("<IIIIIIIIIII", cats_at, 0, 0, 0, 0, 0, names_at, 0, 0, 0, 0)
    assert len(head) == cats_at
    return head + cats + names


def xwb():
    # header: signature, version 46, header version 44, five segments (bank data, entry metadata,
    # seek tables, entry names, wave data); bank data is 96 bytes, each metadata entry 24 bytes
    wave = bytes(SAMPLES * 2)
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)   # PCM, mono, rate, block align 2, 16-bit
    data_at, meta_at = 52, 52 + 96
    meta = b"".join(struct.pack("<IIIIII", 0, fmt, i * len(wave), len(wave), 0, 0) for i in range(len(CUES)))
    play_at = meta_at + len(meta)
    play = wave * len(CUES)
    head = b"WBND" + struct.pack("<II", 46, 44)
    head += struct.pack("<10I", data_at, 96, meta_at, len(meta), 0, 0, 0, 0, play_at, len(play))
    bank = struct.pack("<II", 0, len(CUES)) + name64(WAVE_BANK) + struct.pack("<IIIIQ", 24, 64, 4, 0, 0)
    return head + bank + meta + play


def xsb():
    # header (74 bytes) and bank name, wave bank names, cue names, 5-byte simple cues, 12-byte sounds
    names = b"".join(c.encode("ascii") + b"\0" for c in CUES)
    banks_at = 74 + 64
    names_at = banks_at + 64
    cues_at = names_at + len(names)
    sounds_at = cues_at + 5 * len(CUES)
    cues = b"".join(struct.pack("<BI", 0, sounds_at + 12 * i) for i in range(len(CUES)))
    sounds = b"".join(struct.pack("<BHBhBHHB", 0, EVENT if "_Cue_" in c else MUSIC, ZERO_DB, 0, 0, 0, i, 0)
                      for i, c in enumerate(CUES))
    head = b"SDBK" + struct.pack("<HHHIIB", 46, 43, 0, 0, 0, 1)
    head += struct.pack("<HHHHBHHH", len(CUES), 0, 0, len(CUES), 1, len(CUES), len(names), 0)
    head += struct.pack("<10I", cues_at, 0, names_at, 0, 0, 0, banks_at, 0, 0, sounds_at)
    assert len(head) == 74
    return head + name64("Sound Bank") + name64(WAVE_BANK) + names + cues + sounds


for filename, data in (("ES7_Audio.xgs", xgs()), ("Wave Bank.xwb", xwb()), ("Sound Bank.xsb", xsb())):
    with open(os.path.join(OUT, filename), "wb") as f:
        f.write(data)
