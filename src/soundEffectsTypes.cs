/// <summary>
/// Sound effect identifiers in numeric blocks: ui from 1, game events 100 to 113, helpers 140 to
/// 144 and then helper_starBomb at 147, obstacles 180 to 188. The helpers are declared before the
/// game events but have higher values.
/// </summary>
public enum soundEffectsTypes {
    // ui sound effects
    ui_openClosePanel = 1,
    ui_select, // 2
    
    // helpers
    helper_boomerang = 140,
    helper_boomerangHit,
    helper_colorBomb,
    helper_parachute,
    helper_radiusBomb,
    helper_starBomb = 147,
    
    // game events
    game_bonus = 100,
    game_breakIce,
    game_breakNet,
    game_compactSlide,
    game_dropGem,
    game_levelComplete,
    game_levelFailed,
    game_match,
    game_saveAnimal,
    game_shape1,
    game_shape2,
    game_shape3,
    game_shape4,
    game_shape5,
    
    // obstacles
    obstacles_dart = 180,
    obstacles_jump,
    obstacles_net,
    obstacles_rollSnow,
    obstacles_smoke,
    obstacles_stomp3Times,
    obstacles_stompOnce,
    obstacles_throwSnow,
    obstacles_throwTorch
}
