#!/usr/bin/env bash
# Writes the blank placeholder art the UI scripts look up (1x1 transparent PNGs) under src/Assets/Resources.
set -euo pipefail
mkdir -p "$(dirname "$0")/../src/Assets/Resources" && cd "$(dirname "$0")/../src/Assets/Resources"
png() { for f in "$@"; do mkdir -p "$(dirname "$f")"; [ -e "$f.png" ] || echo "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=" | base64 -d > "$f.png"; done; }
for d in 0 1 2 3 4 5 6 7 8 9; do png Number/point/point_$d Number/gem/gem_$d Number/result/result_$d; done
for z in morn day evening night; do
    for n in btn_play btn_shop btn_achievement btn_appplus btn_sound btn_sound_bg btn_sound_check btn_noads btn_share \
        btn_ranking btn_favorite btn_help btn_restore btn_retry result_line result_window; do png Common/icon_$z/$n; done
done
png Common/continue3/shop_kit1 Common/continue3/shop_kit3 Common/continue3/shop_kit15 Common/continue3/shop_lockFB Common/continue3/shop_lock_error
for i in 00 01 02 03 04 05 06 07 08 09 10; do png Stage/Player/Journey_ROBO01/Journey_ROBO_$i; done
png ADS/metro_app
mkdir -p Stage/Player && { [ -e Stage/Player/CharaMask.mat ] || echo "Shader: Sprites/Default" > Stage/Player/CharaMask.mat; }
