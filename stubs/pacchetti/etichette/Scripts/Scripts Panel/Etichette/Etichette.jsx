// Etichette: script del pannello Script di InDesign
alert("Etichette");
