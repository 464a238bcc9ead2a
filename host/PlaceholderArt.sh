#!/usr/bin/env bash
# Writes the blank placeholder art and sounds the scripts look up under src/Assets/Resources:
# 1x1 transparent PNGs, 0.05 s silent WAVs (8 kHz, 8-bit mono), plain materials.
set -euo pipefail
mkdir -p "$(dirname "$0")/../src/Assets/Resources" && cd "$(dirname "$0")/../src/Assets/Resources"
png() { for f in "$@"; do mkdir -p "$(dirname "$f")"; [ -e "$f.png" ] || echo "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=" | base64 -d > "$f.png"; done; }
wav() { mkdir -p Sound; for f in "$@"; do [ -e "Sound/$f.wav" ] || { printf 'RIFF\xb4\x01\x00\x00WAVEfmt \x10\x00\x00\x00\x01\x00\x01\x00\x40\x1f\x00\x00\x40\x1f\x00\x00\x01\x00\x08\x00data\x90\x01\x00\x00'; head -c 400 /dev/zero | tr '\0' '\200'; } > "Sound/$f.wav"; done; }
mat() { for f in "$@"; do mkdir -p "$(dirname "$f")"; [ -e "$f.mat" ] || echo "Shader: Sprites/Default" > "$f.mat"; done; }
png common/stage/Block_Normal common/stage/Gem common/stage/Block_Damage common/stage/Flag common/stage/Rock common/stage/Enemy common/stage/Start
for z in morn day even night; do png Stage/bg/bg_${z}_beta; done
for i in 1 2 3 4 5 6; do png Stage/bg/BG_02/BG_cloud0$i; done
png Stage/bg/BG_A/BG_A_mountain Stage/bg/BG_A/BG_A_woods Stage/bg/BG_B/BG_B_town Stage/bg/BG_B/BG_B_towers Stage/bg/BG_B/BG_B_builds \
    Stage/bg/BG_C/BG_C_mountain Stage/bg/BG_C/BG_C_castle Stage/bg/BG_D/BG_D_mountain Stage/bg/BG_D/BG_D_tower Stage/bg/BG_D/BG_D_tera \
    Stage/bg/BG_E/BG_E_fusha Stage/bg/BG_E/BG_E_flower
for d in 0 1 2 3 4 5 6 7 8 9; do png Number/flag/flag_$d; done
mat Stage/bg/mat/BG_cloud Stage/bg/mat/BG_A Stage/bg/mat/BG_B Stage/bg/mat/BG_C Stage/bg/mat/BG_D Stage/bg/mat/BG_E
wav OverRecordLine decide__DM-CGS-28 kira kurage_button72 kurage_metal03_enemy_signal kurage_newrecord ng__DM-CGS-22 \
    rock__umbrella_def3 sml_rock_rustle_01 soundeffect-lab_clearing1 soundeffect-lab_question1 soundeffect-lab_roll-finish1 \
    soundeffect-lab_tympani-roll1 soundeffectlab__strike1 soundeffectlab_decision9 soundeffectlab_drum-fall1 \
    soundeffectlab_iron-stick1 soundeffectlab_bicycle-run1 soundeffectlab_car-idling1 soundarbour_landing1
for d in 0 1 2 3 4 5 6 7 8 9; do png Number/point/point_$d Number/gem/gem_$d Number/result/result_$d; done
for z in morn day evening night; do
    for n in btn_play btn_shop btn_achievement btn_appplus btn_sound btn_sound_bg btn_sound_check btn_noads btn_share \
        btn_ranking btn_favorite btn_help btn_restore btn_retry result_line result_window; do png Common/icon_$z/$n; done
done
png Common/continue3/shop_kit1 Common/continue3/shop_kit3 Common/continue3/shop_kit15 Common/continue3/shop_lockFB Common/continue3/shop_lock_error
for i in 00 01 02 03 04 05 06 07 08 09 10; do png Stage/Player/Journey_ROBO01/Journey_ROBO_$i; done
png ADS/metro_app
mat Stage/Player/CharaMask
