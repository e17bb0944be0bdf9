// Etichette: avvio con InDesign
#targetengine "etichette"
